/*
 * Runs a point-of-sale invoice screen: it builds a Factura from items found by barcode, by name,
 * through search or entry dialogs, or typed in as a free line, keeps running totals, and registers
 * the sale once it is paid. The constructor loads the terminal, starts an empty invoice, fills the
 * client and payment-mode combos and runs the activation-key check, which can disable the whole
 * control. Each item path sets the shared item field or reads a dialog result, and lands in
 * listaFacturaItem. A new line is inserted at the front, the list is renumbered, the line amounts
 * are computed by FacturaItemLogicaNegocio, and CalcularTotalesFactura refreshes the invoice
 * labels. Grid edits to Total, Cantidad or DescuentoPorcentaje recompute that row and the totals.
 * Pagar validates the invoice, collects cash payments through a modal UCPago, registers the sale
 * and resets the screen through Nuevo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using BelbeFen.Clases;
using Comun;
using LogicaNegocios;
using BelbeFen.PuntoVenta.Entidades;
using System.ComponentModel;
using System.Windows.Documents;
using System.Runtime.Remoting.Messaging;
using System.Windows.Threading;
using BelbeFen.PuntoVenta.LogicaNegocio;


namespace BelbeFen.UC
{

    /// <summary>
    /// Interaction logic for UCDetalleFactura.xaml
    /// </summary>
    public partial class UCDetalleFactura : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Session shared with the dialogs opened here; it supplies the cash register and terminal,
        /// and its Accion is passed on when the invoice is registered.
        /// </summary>
        DatosSesion datosSesion;
        /// <summary>
        /// Backing list for ListaFacturaItem. The newest line sits at index 0, and NumeroLinea
        /// counts down from the list size, so the top row always carries the highest number.
        /// </summary>
        List<FacturaItem> listaFacturaItem;
        Factura factura;
        /// <summary>
        /// Last line built by MostrarItemComun or by AgregarItemFactura's new-line branch. The
        /// existing-item branch of AgregarItemFactura uses a local variable of the same name
        /// instead.
        /// </summary>
        FacturaItem facturaItem;
        /// <summary>
        /// Item picked by a lookup handler. AgregarItemFactura reads this field, so every caller
        /// assigns it first.
        /// </summary>
        Item item;
        bool modificoDatos;
        bool tomarEncuentaCambios;
        ItemLogicaNegocio itemLogicaNegocio;


        /// <summary>
        /// Kept in a field so MostrarItemComun can read the entered line from it after its modal
        /// window closes.
        /// </summary>
        UCItemComun ucItemComun;

        public delegate void DelegateEnviarComprobantes();

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        /// <param name="datosSesion">Contiene todos los datos del usuario.</param>
        public UCDetalleFactura(DatosSesion datosSesion)
        {
            // InitializeComponent has to run first, because every later step touches named
            // controls.
            InitializeComponent();
            this.datosSesion = datosSesion;
            // Registers this screen as the session's current control before any other setup.
            this.datosSesion.ControlAcual = this;
            // Bindings in the XAML resolve Factura and ListaFacturaItem against this control,
            // which is why both properties raise PropertyChanged.
            this.DataContext = this;
            listaFacturaItem = new List<FacturaItem>();
            itemLogicaNegocio = new ItemLogicaNegocio();
            // Must come before Nuevo, because Nuevo copies
            // datosSesion.UsuarioSistema.Caja.Terminal, which CargarTerminal fills.
            CargarTerminal();
            Nuevo();
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarComboCliente();
            CargarComboModoPago();


            // Hooked in code rather than in XAML. Every committed cell edit goes through
            // dgItem_CellEditEnding.
            dgItem.CellEditEnding += dgItem_CellEditEnding;
            // Runs after the invoice and combos are ready. If no valid key is found it sets
            // IsEnabled to false, and MostrarItemComun and Pagar check that flag.
            ValidarKey();
            this.KeyDown += UCDetalleFactura_KeyDown;




            // Default receipt type. Pagar maps this choice to TipoComprobanteElectronico "04".
            rbTiqueteElectronico.IsChecked = true;


        }

        private void UCDetalleFactura_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case Key.F4:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception x)
            {
            }
        }

        /// <summary>
        /// Checks the activation key against the Identificacion of emisor 1. Each line of the key
        /// file is decrypted with DesencriptarPorKEY, and the first line that matches passes. With
        /// no match, the user is prompted until one of three things happens: an empty answer
        /// disables the control, a matching answer is saved and enables it, or an exception
        /// disables it.
        /// </summary>
        protected void ValidarKey()
        {
            try
            {
                EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
                // The emisor id is fixed at 1, so only that emisor's Identificacion is accepted.
                EmisorFacturaElectronica emisor = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });


                string str;
                bool validar = false;
                // If the file is missing, validar stays false and control drops straight into the
                // prompt loop below.
                if (File.Exists(@"C:\MIRILIX_System\KEY.mirilix"))
                {
                    using (StreamReader reader = new StreamReader(@"C:\MIRILIX_System\KEY.mirilix"))
                    {
                        while ((str = reader.ReadLine()) != null)
                        {
                            string identificacion = Comun.Utilidades.DesencriptarPorKEY(str);
                            if (identificacion == emisor.Identificacion)
                            {
                                validar = true;
                                break;
                            }
                        }
                    }
                }

                // A wrong, non-empty key only leads to another prompt. The loop exits on an empty
                // answer, on a matching key, or through the catch.
                while (validar == false)
                {
                    Windws.InputDialog inputDialog = new Windws.InputDialog("Para utilizar el sistema necesita la llave de activación,\nfavor ingresar la llave que el proveedor del sistema le suministro", "");

                    inputDialog.ShowDialog();
                    string r = inputDialog.Answer;

                    if (string.IsNullOrEmpty(r))
                    {
                        // With the control disabled, the F5 and F9 paths return at once.
                        this.IsEnabled = false;
                        break;
                    }
                    else
                    {
                        string key = Comun.Utilidades.DesencriptarPorKEY(r);

                        if (key == emisor.Identificacion)
                        {
                            // CreateDirectory does nothing if the folder already exists. The
                            // StreamWriter opens without append, so the file ends up holding only
                            // the key just entered.
                            Directory.CreateDirectory(@"C:\MIRILIX_System");
                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(@"C:\MIRILIX_System\KEY.mirilix"))
                            {
                                writer.WriteLine(r);
                            }
                            validar = true;
                            this.IsEnabled = true;
                            break;
                        }
                    }
                }

            }
            catch (Exception E)
            {
                // Any failure, such as in the emisor lookup or in file access, leaves the screen
                // disabled.
                this.IsEnabled = false;
            }
        }

        /// <summary>
        /// Carga en los labels la información de la terminal asociada al usuario
        /// </summary>
        protected void CargarTerminal()
        {
            // The loaded terminal is also stored on the session's Caja, and Nuevo copies it into
            // each new invoice. On error the exception is reported and the labels keep their
            // designer content.
            try
            {
                TerminalLogicaNegocio terminalLogicaNegocio = new TerminalLogicaNegocio();
                Terminal terminal = terminalLogicaNegocio.Obtener(new Terminal { IdTerminal = datosSesion.UsuarioSistema.Caja.IdTerminal });
                datosSesion.UsuarioSistema.Caja.Terminal = terminal;
                lblTerminal.Content = terminal.Nombre;
                lblCajero.Content = datosSesion.UsuarioSistema.Nombre;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }


        }

        /// <summary>
        /// Permite generar una nueva factura.
        /// </summary>
        protected void Nuevo()
        {
            // Resets the screen to an empty invoice. Estado "02" and ModoPago "01" are its
            // defaults, and "01" matches the "Contado" entry of cbModoPago. It does not refresh
            // the total labels, so callers that need them run CalcularTotalesFactura afterwards.
            try
            {
                tomarEncuentaCambios = false;
                // Accion "01" is what Pagar later passes to RegistrarFactura.
                this.datosSesion.Accion = "01";
                // Goes through the property so PropertyChanged fires and the bindings move to the
                // new invoice.
                Factura = new Factura();
                // Holds only the date. Pagar adds the time of day just before registering.
                Factura.FechaRegistro = DateTime.Now.Date;
                tomarEncuentaCambios = false;
                Factura.IdCaja = datosSesion.UsuarioSistema.Caja.IdCaja;
                Factura.Caja.Usuario.Login = datosSesion.UsuarioSistema.Login;
                Factura.Caja.Terminal = datosSesion.UsuarioSistema.Caja.Terminal;
                Factura.Estado = "02";
                Factura.ModoPago = "01";
                tomarEncuentaCambios = true;
                cbCliente.SelectedItem = null;
                // A new list, not a cleared one: Pagar has just handed the old list to the
                // registered invoice.
                ListaFacturaItem = new List<FacturaItem>();
                dgItem.Items.Refresh();

                rbTiqueteElectronico.IsChecked = true;
            }
            catch (Exception e)
            {
                ManejoExcepciones.ManejoExcepcion(e);
            }


        }

        /// <summary>
        /// Permite cargar el combo de modo de pago.
        /// </summary>
        protected void CargarComboModoPago()
        {
            // The codes "01" and "02" are the values Pagar compares Factura.ModoPago with. Because
            // SelectedValuePath is Valor, the binding receives the code rather than the text.
            List<Entidades.Utilitaria<String>> listadoModoPago = new List<Entidades.Utilitaria<String>>();
            listadoModoPago.Add(new Entidades.Utilitaria<String>("01", "Contado"));
            listadoModoPago.Add(new Entidades.Utilitaria<String>("02", "Crédito"));

            cbModoPago.ItemsSource = listadoModoPago;
            cbModoPago.DisplayMemberPath = "Descripcion";
            cbModoPago.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Permite cargar el combo de cliente.
        /// </summary>
        protected void CargarComboCliente()
        {
            try
            {
                // Only clients with Estado true are offered. If the query fails, the combo keeps
                // its previous source.
                ClienteLogicaNegocio nuevo = new ClienteLogicaNegocio();
                cbCliente.ItemsSource = nuevo.Consultar(new Cliente { Estado = true });
            }
            catch (Exception e)
            {
                ManejoExcepciones.ManejoExcepcion(e);
            }

        }

        /// <summary>
        /// Adds up the per-line amounts that CalcularMontosItemFactura already computed. On an
        /// empty list each Sum returns 0, so every label shows zero.
        /// </summary>
        protected void CalcularTotalesFactura()
        {
            Factura.SubTotal = ListaFacturaItem.Sum(x => x.SubTotal);
            lblSubtotal.Content = Factura.SubTotal.Value.ToString("C");


            Factura.DescuentoMonto = ListaFacturaItem.Sum(x => x.DescuentoMonto);
            lblDescuento.Content = Factura.DescuentoMonto.Value.ToString("C");



            Factura.TotalImpuestos = ListaFacturaItem.Sum(x => x.TotalImpuestos);
            lblImpuesto.Content = Factura.TotalImpuestos.Value.ToString("C");


            // Rounds to whole units with Math.Round's default to-even rule. For example, 1000.40 +
            // 130.05 = 1130.45 gives 1130, and 1130.50 also gives 1130. The "C" format uses the
            // current culture's currency.
            Factura.Total = Math.Round(Factura.SubTotal.Value + Factura.TotalImpuestos.Value, 0);
            lblTotal.Content = Factura.Total.Value.ToString("C");




        }


        /// <summary>
        /// Muestra un UCItemCormun para agregar items
        /// </summary>
        public void MostrarItemComun()
        {
            if (!IsEnabled) return; //Sin llave válida (ValidarKey) F5 no agrega líneas
            try
            {
                // Borderless 500×100 modal window hosting UCItemComun. ShowDialog blocks until
                // that control closes it.
                Window window1 = new Window();
                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                StackPanel stackPanel = new StackPanel();
                stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                stackPanel.VerticalAlignment = VerticalAlignment.Top;

                ucItemComun = new UCItemComun(datosSesion, window1);
                stackPanel.Children.Add(ucItemComun);
                scrollViewer.Content = stackPanel;
                window1.Height = 100;
                window1.Width = 500;
                window1.Content = scrollViewer;
                window1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                window1.WindowStyle = System.Windows.WindowStyle.None;
                window1.ShowDialog();

                facturaItem = ucItemComun.ObtenerFacturaItem();
                // A null result means the entry was cancelled. The finally block still refreshes
                // the grid and totals.
                if (facturaItem == null)
                {
                    return;
                }
                // A line typed in here carries no discount and no tax, so its SubTotal is simply
                // price times quantity.
                facturaItem.DescuentoPorcentaje = 0;
                facturaItem.ImpuestoPorcentaje = 0;
                facturaItem.Item.ImpuestoPorcentaje = 0;


                facturaItem.DescuentoPorcentaje = 0;
                facturaItem.SubTotal = facturaItem.PrecioSinImpuesto * facturaItem.Cantidad;

                // New lines go to the top. For example, with two lines already present the list
                // becomes three, and the countdown numbers them 3, 2, 1 from the top.
                ListaFacturaItem.Insert(0, facturaItem);

                int linea = listaFacturaItem.Count;
                listaFacturaItem.ForEach(x => x.NumeroLinea = linea--);

                FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();
                // Runs after the insert and the renumbering, so the line amounts are final before
                // the finally block sums them.
                facturaItemLogicaNegocio.CalcularMontosItemFactura(facturaItem);

            }
            catch (Exception e)
            {
                ManejoExcepciones.ManejoExcepcion(e);
            }
            finally
            {
                dgItem.Items.Refresh();
                CalcularTotalesFactura();
            }
        }

        /// <summary>
        /// Validates, takes the payment and registers the current Factura. Every early return still
        /// goes through the finally block, which clears the payment list and drops the time of day
        /// from the date.
        /// </summary>
        public void Pagar()
        {
            if (!IsEnabled) return; //Sin llave válida (ValidarKey) F9 no registra la venta
            BindingExpression bindingExpression;
            FacturaLogicaNegocio facturaLogicaNegocio = null;
            try
            {
                facturaLogicaNegocio = new FacturaLogicaNegocio();
                bool validar = true;
                // UpdateSource pushes the combo's and date picker's current values into Factura.
                // Without it, the validation errors and the checks below could see stale values.
                bindingExpression = cbModoPago.GetBindingExpression(Selector.SelectedValueProperty);
                if (bindingExpression != null) bindingExpression.UpdateSource();

                bindingExpression = dpFechaFactura.GetBindingExpression(DatePicker.SelectedDateProperty);
                if (bindingExpression != null) bindingExpression.UpdateSource();


                validar = validar && (Validation.GetErrors(cbModoPago).Count == 0)
                    && (Validation.GetErrors(dpFechaFactura).Count == 0);




                if (validar)
                {

                    //Verificar las compras son registradas en fechas fututas.
                    if (factura.FechaRegistro > DateTime.Now)
                    {
                        MessageBox.Show("La fecha de la factura tiene que ser menor a la fecha actual.",
                                                       "Mensaje de validación", MessageBoxButton.OK,
                                                       MessageBoxImage.Warning);
                        return;
                    }



                    if (ListaFacturaItem.Count == 0)
                    {
                        MessageBox.Show("Debe de ingresar al menos un ítem.",
                                                       "Mensaje de validación", MessageBoxButton.OK,
                                                       MessageBoxImage.Warning);
                        return;
                    }

                    // A selected client sets both IdCliente and Cliente. Text typed without a
                    // selection only sets Factura.Cliente.Nombre and leaves IdCliente unset, so
                    // the credit check below still rejects it.
                    if (cbCliente.SelectedItem != null)
                    {
                        Factura.IdCliente = ((Cliente)cbCliente.SelectedItem).IdCliente;
                        Factura.Cliente = (Cliente)cbCliente.SelectedItem;
                    }
                    else if (!string.IsNullOrEmpty(cbCliente.Text))
                    {
                        Factura.Cliente.Nombre = cbCliente.Text;
                    }


                    //Facturas a crédito el cliente es requerido
                    if (Factura.ModoPago == "02" && (Factura.IdCliente == null || Factura.IdCliente == 0))
                    {
                        MessageBox.Show("Para las facturas a crédito el cliente es requerido.\nFavor seleccione un cliente.",
                                                       "Mensaje de validación", MessageBoxButton.OK,
                                                       MessageBoxImage.Warning);
                        return;
                    }

                    // Only cash sales ("01") open the payment dialog, and it receives the invoice
                    // Total as the amount due.
                    if (Factura.ModoPago == "01")
                    {
                        Window window1 = new Window();
                        ScrollViewer scrollViewer = new ScrollViewer();
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        StackPanel stackPanel = new StackPanel();
                        stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                        stackPanel.VerticalAlignment = VerticalAlignment.Top;

                        UCPago ucPago = new UCPago(datosSesion, window1, Factura.Total.Value);
                        stackPanel.Children.Add(ucPago);

                        scrollViewer.Content = stackPanel;
                        window1.Height = 555;
                        window1.Width = 570;
                        window1.Content = scrollViewer;
                        window1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        window1.WindowStyle = System.Windows.WindowStyle.None;
                        window1.ShowDialog();
                        var listadoFacturaMedioPago = ucPago.ObtenerListaFacturaMedioPagos();

                        // The print choice is read before the cancellation check, so it is taken
                        // even when no payment comes back.
                        factura.imprimirTiquete = ucPago.ImprimeTiquete();
                        // An empty payment list means the dialog was closed without paying.
                        if (listadoFacturaMedioPago.Count == 0)
                        {
                            return;
                        }

                        var montoTotalMediosPago = listadoFacturaMedioPago.Sum(x => x.Monto);
                        // For example, with a Total of 5000 and payments of 3000 and 1500, the sum
                        // of 4500 is rejected.
                        if (montoTotalMediosPago < Factura.Total &&
                           montoTotalMediosPago.HasValue && Factura.Total.HasValue)
                        {
                            MessageBox.Show("Monto insuficiente para pagar la factura.",
                                                      "Mensaje de validación", MessageBoxButton.OK,
                                                      MessageBoxImage.Warning);
                            return;
                        }
                        Factura.Vuelto = ucPago.vuelto;
                        // Each payment is copied into a new FacturaMedioPago on the invoice. The
                        // finally block empties this list again, so a retry starts from an empty
                        // list.
                        foreach (var medioPago in listadoFacturaMedioPago)
                        {
                            FacturaMedioPago facturaMedioPago = new FacturaMedioPago();
                            facturaMedioPago.IdMedioPago = medioPago.IdMedioPago;
                            facturaMedioPago.Monto = medioPago.Monto;
                            facturaMedioPago.NumeroCheque = medioPago.NumeroCheque;
                            facturaMedioPago.Ultimos4Digitos = medioPago.Ultimos4Digitos;
                            facturaMedioPago.Comprobante = medioPago.Comprobante;
                            Factura.ListadoFacturaMedioPago.Add(facturaMedioPago);

                        }
                    }

                    else
                    {
                        // Credit sales collect nothing now, so there is no change to give.
                        Factura.Vuelto = 0;
                    }

                    // Wait cursor while registering; the finally block always restores it.
                    Mouse.OverrideCursor = Cursors.Wait;

                    // "01" is used when the electronic-invoice option is checked; every other
                    // case, including the default receipt, becomes "04".
                    if (rbFacturaElectronica.IsChecked.Value)
                    {
                        Factura.TipoComprobanteElectronico = "01";
                    }
                    else
                    {
                        Factura.TipoComprobanteElectronico = "04";
                    }


                    // The change amount is captured as text now, because Nuevo replaces Factura
                    // before the message is shown.
                    string mensajeVuelto = Factura.Vuelto + "";
                    // Replaces the invoice's Caja with the session's Caja before saving.
                    Factura.Caja = datosSesion.UsuarioSistema.Caja;
                    Factura.ListadoFacturaItem = ListaFacturaItem;

                    //Se captura la hora de la venta
                    DateTime fecha = DateTime.Now;
                    TimeSpan hora = fecha.TimeOfDay;
                    // For example, a picked date of today plus a current time of 14:35 registers
                    // today at 14:35.
                    Factura.FechaRegistro = Factura.FechaRegistro.Value.Add(hora);

                    facturaLogicaNegocio.RegistrarFactura(Factura, datosSesion.Accion);
                    modificoDatos = false;
                    // Starts a fresh invoice once registration succeeds. The finally block that
                    // follows then works on this new invoice.
                    Nuevo();

                    ListaFacturaItem.Clear();
                    dgItem.Items.Refresh();
                    // Needed because Nuevo itself leaves the total labels showing the last sale.
                    CalcularTotalesFactura();
                    
                    MessageBox.Show("Los datos se han guardaron correctamente.\nVuelto: " + mensajeVuelto,
                                                   "Mensaje de confirmación", MessageBoxButton.OK,
                                                   MessageBoxImage.Information);

                }
            }
            catch (Exception e)
            {
                ManejoExcepciones.ManejoExcepcion(e);
            }
            finally
            {
                // This runs after success, validation failures and cancelled payments alike.
                // Clearing ListadoFacturaMedioPago keeps an abandoned attempt's payments from
                // being added again on the next try. Keeping only the date of FechaRegistro drops
                // the time of day added before registering, and keeps the date the user picked.
                facturaLogicaNegocio = null;
                Factura.ListadoFacturaMedioPago = new List<FacturaMedioPago>();
                Factura.FechaRegistro = Factura.FechaRegistro?.Date ?? DateTime.Now.Date;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Muestra un UCItemComun en una ventana
        /// </summary>
        public void MostrarUCItemComun()
        {
            try
            {

                // Opens UCItemComun in a 570×555 modal window. No result is read back and the
                // invoice is not changed.
                Window window1 = new Window();
                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                StackPanel stackPanel = new StackPanel();
                stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                stackPanel.VerticalAlignment = VerticalAlignment.Top;

                UCItemComun ucItemComun1 = new UCItemComun(datosSesion, window1);
                stackPanel.Children.Add(ucItemComun1);

                scrollViewer.Content = stackPanel;
                window1.Height = 555;
                window1.Width = 570;
                window1.Content = scrollViewer;
                window1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                window1.WindowStyle = System.Windows.WindowStyle.None;
                window1.ShowDialog();

            }
            catch (Exception e)
            {
                ManejoExcepciones.ManejoExcepcion(e);
            }
        }


        /// <summary>
        /// Agrega el ítem seleccionado a la factura y calcula sus montos.
        /// </summary>
        private void AgregarItemFactura()
        {

            // A new line always starts with a quantity of 1.
            decimal cantidad = 1;
            try
            {
                ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                // Parameter 9 controls how a repeated item is handled. When it is missing, it
                // counts as "0".
                var parametro = parametroLogicaNegocio.Obtener(new Parametro { IdParametro = 9 });

                string valorParametro = parametro == null ? "0" : parametro.Valor;

                // With "0", scanning a code already on the invoice adds 1 to the first line that
                // has that item. For example, scanning the same code twice gives one line with
                // Cantidad 2. Any other value adds a new line for every scan.
                if (valorParametro == "0" && listaFacturaItem.Exists(x => x.IdItem == item.IdItem))
                {
                    //AgregarItemExistente
                    FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();
                    FacturaItem facturaItem = listaFacturaItem.Where(x => x.IdItem == item.IdItem).First();
                    facturaItem.Cantidad++;
                    facturaItemLogicaNegocio.CalcularMontosItemFactura(facturaItem);
                }
                else
                {
                    facturaItem = new FacturaItem();
                    facturaItem.IdItem = item.IdItem;
                    facturaItem.Item = item;
                    facturaItem.PrecioConImpuesto = item.PrecioConImpuesto;
                    facturaItem.DescuentoPorcentaje = 0;

                    // A null tax rate counts as 0, both on the line and on its Item.
                    facturaItem.ImpuestoPorcentaje = item.ImpuestoPorcentaje == null ? 0 : item.ImpuestoPorcentaje;
                    facturaItem.Item.ImpuestoPorcentaje = item.ImpuestoPorcentaje == null ? 0 : item.ImpuestoPorcentaje;


                    // With no tax, the net price equals the gross price, so PrecioConImpuesto is
                    // used directly.
                    if (facturaItem.ImpuestoPorcentaje == 0)
                    {
                        facturaItem.PrecioSinImpuesto = item.PrecioConImpuesto;
                    }
                    else
                    {
                        facturaItem.PrecioSinImpuesto = item.PrecioSinImpuesto;
                    }


                    facturaItem.Cantidad = cantidad;
                    facturaItem.DescuentoPorcentaje = 0;
                    facturaItem.SubTotal = facturaItem.PrecioSinImpuesto * facturaItem.Cantidad;

                    facturaItem.Item.Nombre = item.Nombre;
                    facturaItem.Item.Codigo = item.Codigo;

                    // The item's name becomes the line's comment only when there is one.
                    if (item.Nombre != null)
                    {
                        facturaItem.Comentario = item.Nombre;
                    }


                    // Inserted at the top and renumbered the same way as in MostrarItemComun.
                    ListaFacturaItem.Insert(0, facturaItem);

                    int linea = listaFacturaItem.Count;
                    listaFacturaItem.ForEach(x => x.NumeroLinea = linea--);

                    FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();
                    facturaItemLogicaNegocio.CalcularMontosItemFactura(facturaItem);

                }



            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }

            // Outside the try block, so the grid and totals refresh even after a reported error.
            dgItem.Items.Refresh();
            CalcularTotalesFactura();

        }


        #region Propiedades

        public List<FacturaItem> ListaFacturaItem
        {
            get { return listaFacturaItem; }
            // Notifies only when a different list is assigned. Changes made inside the same list
            // raise nothing, which is why callers call dgItem.Items.Refresh().
            set
            {
                if (value != listaFacturaItem)
                {
                    listaFacturaItem = value;
                    OnNotifyPropertyChanged("ListaFacturaItem");
                }
            }
        }

        public Factura Factura
        {
            get { return factura; }
            // Notifies only on a different instance. Nuevo's new Factura makes every Factura
            // binding re-evaluate.
            set
            {
                if (value != factura)
                {
                    factura = value;
                    OnNotifyPropertyChanged("Factura");
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged(string propertyName)
        {
            // Skips raising the event when nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        private void OnCellLostFocus(object sender, RoutedEventArgs e)
        {

        }



        /// <summary>
        /// Calcula el precio neto de acuerdo a la cantidad y precio del item
        /// </summary>
        protected void dgItem_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {

                // Only committed edits count; cancelled edits leave the row as it was.
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var column = e.Column as DataGridBoundColumn;
                    if (column != null)
                    {
                        FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();
                        FacturaItem facturaItem = (FacturaItem)dgItem.SelectedItem;
                        // The row is found again by IdItem and NumeroLinea. Single throws when no
                        // line or more than one line matches, and that exception is reported by
                        // the catch.
                        facturaItem = listaFacturaItem.Single(x => x.IdItem == facturaItem.IdItem && x.NumeroLinea == facturaItem.NumeroLinea);
                        var bindingPath = (column.Binding as System.Windows.Data.Binding).Path.Path;
                        var el = e.EditingElement as System.Windows.Controls.TextBox;

                        if (bindingPath == "Total")
                        {
                            decimal valor;
                            // The currency symbol is replaced with a space, which decimal.TryParse
                            // accepts as surrounding whitespace. For example, "₡1500" parses as
                            // 1500, while unparsable text leaves the line unchanged.
                            string s = el.Text.Replace('₡', ' ');
                            bool esDecimal = decimal.TryParse(s, out valor);
                            if (esDecimal)
                            {
                                facturaItem.Total = valor;
                                // Works the line's amounts back from the new Total rather than
                                // forward from quantity and price.
                                facturaItemLogicaNegocio.CalcularMontosItemFacturaSegunTotal(facturaItem); 
                            }
                           
                        }

                        else if (bindingPath == "Cantidad")
                        {
                            decimal valor;
                            string s = el.Text;
                            bool esDecimal = decimal.TryParse(s, out valor);
                            if (esDecimal)
                            {
                                facturaItem.Cantidad = valor;
                                facturaItemLogicaNegocio.CalcularMontosItemFactura(facturaItem);
                            }

                        }


                        else if (bindingPath == "DescuentoPorcentaje")
                        {
                            decimal valor;
                            string s = el.Text;
                            bool esDecimal = decimal.TryParse(s, out valor);
                            if (esDecimal)
                            {
                                facturaItem.DescuentoPorcentaje = valor;
                                facturaItemLogicaNegocio.CalcularMontosItemFactura(facturaItem);

                            }

                        }

                        // Runs for every committed bound column, including columns whose values
                        // were not recalculated above.
                        CalcularTotalesFactura();
                    }


                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {

            // Ends any edit still open when the grid unloads: CommitEdit first, then CancelEdit.
            dgItem.CommitEdit();
            dgItem.CancelEdit();
        }

        private void dgItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnPagar_Click(object sender, RoutedEventArgs e)
        {
            Pagar();


        }

        /// <summary>
        /// Its signature fits an AsyncCallback. Dispatcher.BeginInvoke moves the hide onto the UI
        /// thread at idle priority, because the callback may run on another thread.
        /// </summary>
        private void Ocultar(IAsyncResult itfAR)
        {

            Dispatcher.BeginInvoke(new Action(() => ucLoadingAnimation.Visibility = Visibility.Hidden), DispatcherPriority.ApplicationIdle);

        }

        private void btnNueva_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
            // Nuevo leaves the total labels alone, so they are recalculated here.
            CalcularTotalesFactura();
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Windows reports F10 as Key.System and puts the real key in SystemKey, so both places
            // are checked.
            if ((e.Key == Key.System ? e.SystemKey : e.Key) == System.Windows.Input.Key.F10)
            {
                Pagar();
            }
        }

        private void txtCodigo_KeyUp(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(txtCodigo.Text))
                {
                    return;
                }

                // Looks the item up by barcode and keeps the first result.
                List<Item> listado = itemLogicaNegocio.ConsultarConDetalle(new Item { CodigoBarras = txtCodigo.Text });
                item = listado.Count > 0 ? listado.First() : null;
                if (item != null)
                {
                    AgregarItemFactura();
                }
                else
                {
                    MessageBox.Show("El código indicado no existe. ",
                                                      "Mensaje de Validación", MessageBoxButton.OK,
                                                      MessageBoxImage.Warning);
                }

                // Cleared whether or not the code was found, ready for the next scan.
                txtCodigo.Text = "";
            }



        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the barcode box so scanning can start at once.
            Keyboard.Focus(txtCodigo);
        }

        private void txtNombre_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(txtNombre.Text))
                {
                    return;
                }
                // One match is added directly. Several matches open UCBuscarItem, preloaded with
                // that list and the typed text. No match offers to create the item.
                List<Item> listado = itemLogicaNegocio.ConsultarConDetalle(new Item { Nombre = txtNombre.Text });
                if (listado.Count > 0)
                {
                    if (listado.Count == 1)
                    {
                        item = listado.First();
                    }
                    else
                    {
                        Window window = new Window();
                        ScrollViewer scrollViewer = new ScrollViewer();
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        StackPanel stackPanel = new StackPanel();
                        stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                        stackPanel.VerticalAlignment = VerticalAlignment.Top;

                        UCBuscarItem ucBuscarItem = new UCBuscarItem(datosSesion, window);
                        ucBuscarItem.CargarDatos(listado, txtNombre.Text);
                        stackPanel.Children.Add(ucBuscarItem);
                        scrollViewer.Content = stackPanel;
                        window.Height = 480;
                        window.Width = 600;
                        window.Content = scrollViewer;
                        window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        window.WindowStyle = System.Windows.WindowStyle.None;
                        window.ShowDialog();

                        item = ucBuscarItem.ObtenerItemSeleccionado();
                        if (item == null)
                        {
                            Keyboard.Focus(txtCodigo);
                            // A cancelled choice returns here, so the typed name is not cleared.
                            return;
                        }
                    }
                }
                else
                {
                    item = null;
                }

                if (item != null)
                {
                    AgregarItemFactura();
                }
                else
                {
                    if (MessageBox.Show("El código indicado no existe. \n¿ Desea ingresarlo ? ",
                                                      "Mensaje de Validación", MessageBoxButton.YesNo,
                                                      MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Reuses the new-item dialog. If the item is saved, that handler adds it
                        // to the invoice.
                        btnNuevoItem_Click(sender, e);
                    }
                }

                txtNombre.Text = "";
                Keyboard.Focus(txtCodigo);
            }
        }

        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtCodigo.Text = "";
                Window window = new Window();
                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                StackPanel stackPanel = new StackPanel();
                stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                stackPanel.VerticalAlignment = VerticalAlignment.Top;

                // Opens the item search with its full grid loaded. The chosen item goes through
                // AgregarItemFactura like a scanned one.
                UCBuscarItem ucBuscarItem = new UCBuscarItem(datosSesion, window);
                ucBuscarItem.CargarDataGrid();
                stackPanel.Children.Add(ucBuscarItem);
                scrollViewer.Content = stackPanel;
                window.Height = 480;
                window.Width = 600;
                window.Content = scrollViewer;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                window.WindowStyle = System.Windows.WindowStyle.None;
                window.ShowDialog();
                item = ucBuscarItem.ObtenerItemSeleccionado();
                if (item == null)
                {
                    Keyboard.Focus(txtCodigo);
                    return;
                }

                AgregarItemFactura();

                Keyboard.Focus(txtCodigo);
            }
            catch (Exception E)
            {
                ManejoExcepciones.ManejoExcepcion(E);
            }
        }

        private void btnNuevoItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtCodigo.Text = "";
                Window window = new Window();

                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                StackPanel stackPanel = new StackPanel();
                stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                stackPanel.VerticalAlignment = VerticalAlignment.Top;

                // Item entry dialog. The created item is added to the invoice as soon as the
                // dialog returns it.
                DetalleItem ucDetalleItem = new DetalleItem(datosSesion, window);
                stackPanel.Children.Add(ucDetalleItem);
                scrollViewer.Content = stackPanel;
                window.Height = 500;
                window.Width = 410;
                window.Content = scrollViewer;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                window.WindowStyle = System.Windows.WindowStyle.None;
                window.ShowDialog();
                item = ucDetalleItem.ObtenerItem();
                if (item == null)
                {
                    Keyboard.Focus(txtCodigo);
                    return;
                }

                AgregarItemFactura();

                Keyboard.Focus(txtCodigo);
            }
            catch (Exception E)
            {
                ManejoExcepciones.ManejoExcepcion(E);
            }
        }

        private void btnNuevoCliente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window window = new Window();
                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                StackPanel stackPanel = new StackPanel();
                stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                stackPanel.VerticalAlignment = VerticalAlignment.Top;

                UCDetalleCliente ucDetalleCliente = new UCDetalleCliente(datosSesion, window);
                stackPanel.Children.Add(ucDetalleCliente);
                scrollViewer.Content = stackPanel;
                window.Height = 510;
                window.Width = 410;
                window.Content = scrollViewer;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                window.WindowStyle = System.Windows.WindowStyle.None;
                window.ShowDialog();
                var nuevoCliente = ucDetalleCliente.ObtenerCliente();
                if (nuevoCliente == null)
                {
                    Keyboard.Focus(txtCodigo);
                    return;
                }
                // The client list is reloaded so the new client is in it before it is selected.
                // SelectedValue is set to its name, so which entry matches depends on the combo's
                // SelectedValuePath.
                CargarComboCliente();
                cbCliente.SelectedValue = nuevoCliente.Nombre;

                Keyboard.Focus(txtCodigo);
            }
            catch (Exception E)
            {
                ManejoExcepciones.ManejoExcepcion(E);
            }
        }

        private void btnEliminarItem_Click(object sender, RoutedEventArgs e)
        {
            if (dgItem.SelectedItem != null)
            {
                // The confirmation shows the line number from NumeroLinea.
                if (MessageBox.Show(string.Format("¿Seguro que quiere eliminar la línea? {0}", (dgItem.SelectedItem as FacturaItem).NumeroLinea), "Elimar línea", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // The other lines keep their NumeroLinea, so the numbering can have gaps after
                    // a removal.
                    ListaFacturaItem.Remove((FacturaItem)dgItem.SelectedItem);
                    CalcularTotalesFactura();
                    dgItem.Items.Refresh();
                }

            }

        }

        private void cbCliente_LostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            if (cb.SelectedItem == null)
            {
            }
        }


    }
}
