/*
 * Runs a WPF screen that records customer payments against open receivables and also shows saved
 * payments. In mode "01", choosing a customer builds one line per receivable with a positive
 * balance. Editing a line's collected amount recomputes its final balance and the payment total.
 * Pagar validates the input, opens a modal payment window, copies the entered payment methods onto
 * the shared cobro, registers it and then calls Nuevo to reset the screen. Selecting a saved
 * payment in the upper grid switches datosSesion.Accion to "02", loads that payment's lines and
 * disables editing; every handler shares cobro and listaCobroCuentaPorCobrar, so the order in
 * which they are reset matters.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCMantenimientoCobroCliente.xaml
    /// </summary>
    public partial class UCMantenimientoCobroCliente : UserControl
    {
        /// <summary>
        /// Session shared with the rest of the program: Accion holds the mode string that the total
        /// and customer handlers branch on, and UsuarioSistema supplies the login and cash
        /// register.
        /// </summary>
        private DatosSesion datosSesion;
        /// <summary>
        /// All payments loaded by CargarDataGrid; the filter box builds narrowed views from this
        /// list without changing it.
        /// </summary>
        List<Cobro> listaCobros;
        /// <summary>
        /// Lines shown in the lower grid and bound as its ItemsSource, so in-place changes only
        /// appear after Items.Refresh.
        /// </summary>
        List<CobroCuentaPorCobrar> listaCobroCuentaPorCobrar;
        /// <summary>
        /// Either the new payment being built after Nuevo or the saved one selected in the upper
        /// grid; it is null after a deselection until Nuevo replaces it.
        /// </summary>
        Cobro cobro;
        bool modificoDatos;
        bool tomarEncuentaCambios;

        public UCMantenimientoCobroCliente(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            // Binding paths in the XAML resolve against this control itself.
            this.DataContext = this;
            Nuevo();
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarComboCliente();
            // The handler is attached in code, so each committed edit in the lines grid
            // recalculates balances and the total.
            dgCobroCuentaPorCobrar.CellEditEnding += dgCobroCuentaPorCobrar_CellEditEnding;
        }

        protected void Nuevo()
        {
            try
            {
                txtFiltrar.Text = "";
                tomarEncuentaCambios = false;
                // Unselecting can raise dgCobro_SelectionChanged, which sets Accion to "02", nulls
                // cobro and disables the detail controls. The lines after it set "01", create a
                // new cobro and re-enable the controls, so this call must stay ahead of them.
                dgCobro.UnselectAll();
                datosSesion.Accion = "01";
                listaCobros = new List<Cobro>();
                listaCobroCuentaPorCobrar = new List<CobroCuentaPorCobrar>();
                cobro = new Cobro();
                tomarEncuentaCambios = false;
                cobro.Login = datosSesion.UsuarioSistema.Login;
                CargarDataGrid();
                // Re-enables the detail controls that a selection in the upper grid disabled.
                InhabilitarControlesDetalle(false);
                tomarEncuentaCambios = true;
                
                lbUsuario.Content = datosSesion.UsuarioSistema.Nombre;
                // Refreshes the terminal on the session's cash register, which Pagar later
                // attaches to the payment.
                CargarTerminal();
                // Clearing the customer can raise cbCliente_SelectionChanged, which in mode "01"
                // clears the lines and the identification label.
                cbCliente.SelectedItem = null;
                listaCobroCuentaPorCobrar.Clear();
                dgCobroCuentaPorCobrar.ItemsSource = null;
                dgCobroCuentaPorCobrar.Items.Refresh();
                // With the list empty, the total becomes 0 and the label shows that in currency
                // format.
                CalcularTotalesCobro();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarTerminal()
        {
            TerminalLogicaNegocio terminalLogicaNegocio;
            Terminal terminal;

            try
            {
                terminalLogicaNegocio = new TerminalLogicaNegocio();
                // Looks up the terminal by the cash register's IdTerminal and stores it back on
                // the session's Caja object.
                terminal = terminalLogicaNegocio.Obtener(new Terminal() { IdTerminal = datosSesion.UsuarioSistema.Caja.IdTerminal });
                datosSesion.UsuarioSistema.Caja.Terminal = terminal;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarDataGrid()
        {
            try
            {
                CobroLogicaNegocio cobroLogicaNegocio = new CobroLogicaNegocio();
                // A new Cobro is passed as the query criteria, and the result replaces
                // listaCobros, which the filter box reads.
                listaCobros = cobroLogicaNegocio.ConsultarConDetalle(new Cobro());
                dgCobro.ItemsSource = listaCobros;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Passing true disables the customer combo, the lines grid and the pay button, as for a
        /// saved payment; passing false enables them.
        /// </summary>
        private void InhabilitarControlesDetalle(bool valor)
        {
            cbCliente.IsEnabled = !valor;
            dgCobroCuentaPorCobrar.IsEnabled = !valor;
            btnPagar.IsEnabled = !valor;
        }

        protected void CargarComboCliente()
        {
            try
            {
                ClienteLogicaNegocio clienteLogicaNegocio = new ClienteLogicaNegocio();
                cbCliente.ItemsSource = clienteLogicaNegocio.ObtenerTodos();
                cbCliente.DisplayMemberPath = "Nombre";
                // With this path set, dgCobro_SelectionChanged can pick the customer by IdCliente
                // alone.
                cbCliente.SelectedValuePath = "IdCliente";
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CalcularTotalesCobro()
        {
            // Only a payment being built gets its total from the lines; a saved one shows the
            // stored Monto set in dgCobro_SelectionChanged.
            if (datosSesion.Accion == "01")
            {
                if (cobro != null)
                {
                    // For example, lines collecting 1200 and 300 give a Monto of 1500, and an
                    // empty list gives 0.
                    cobro.Monto = listaCobroCuentaPorCobrar.Sum(x => x.MontoCobrado);
                    lblTotalCobrado.Content = cobro.Monto.Value.ToString("C");
                }
            }
        }

        protected void Pagar()
        {
            try
            {
                CobroLogicaNegocio cobroLogicaNegocio = new CobroLogicaNegocio();
                Cliente cliente = (Cliente)cbCliente.SelectedItem;

                // Each failed check shows a warning and returns before any window opens, leaving
                // cobro and its lines as entered.
                if (cliente == null)
                {
                    MessageBox.Show("Tiene que seleccionar un cliente.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (cobro.Monto <= 0)
                {
                    MessageBox.Show("El monto del cobro tiene que ser mayor a 0.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (listaCobroCuentaPorCobrar.Count == 0)
                {
                    MessageBox.Show("Debe de ingresar al menos un cobro.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The lines, customer and login are copied onto the shared cobro before the
                // payment window opens.
                cobro.listaCobroCuentaPorCobrar = listaCobroCuentaPorCobrar;
                cobro.Cliente = (Cliente)cbCliente.SelectedItem;
                cobro.IdCliente = cobro.Cliente.IdCliente;
                cobro.Login = datosSesion.UsuarioSistema.Login;
                Window window = new Window();
                ScrollViewer scrollViewerInformacionDetallada = new ScrollViewer();
                scrollViewerInformacionDetallada.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                StackPanel stackPanelInformacionDetallada = new StackPanel();
                stackPanelInformacionDetallada.HorizontalAlignment = HorizontalAlignment.Left;
                stackPanelInformacionDetallada.VerticalAlignment = VerticalAlignment.Top;

                // The payment control receives the window and the amount due. ShowDialog blocks
                // until the window closes, and only then are the entered methods read from the
                // control.
                UCPago ucPago = new UCPago(datosSesion, window, (decimal)cobro.Monto);

                stackPanelInformacionDetallada.Children.Add(ucPago);
                scrollViewerInformacionDetallada.Content = stackPanelInformacionDetallada;
                window.Height = 555;
                window.Width = 570;
                window.Content = scrollViewerInformacionDetallada;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.WindowStyle = WindowStyle.None;
                window.ShowDialog();

                var listaMedioPagos = ucPago.ObtenerListaFacturaMedioPagos();

                // An empty list means no payment was entered, so the method returns without a
                // message.
                if (listaMedioPagos.Count == 0)
                {
                    return;
                }

                // The methods must cover the total: with a Monto of 1500, payments of 1000 and 400
                // (1400) are rejected, while 1000 and 600 pass.
                if (listaMedioPagos.Sum(x => x.Monto) < cobro.Monto)
                {
                    MessageBox.Show("Monto insuficiente para pagar el cobro.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                cobro.Vuelto = ucPago.vuelto;

                // A failed save leaves the earlier attempt's payments in the list; only this
                // attempt's are saved.
                cobro.listaCobroMedioPago.Clear();
                // Each entered method becomes a CobroMedioPago carrying its amount, cheque number,
                // last four card digits and voucher.
                foreach (var fmp in listaMedioPagos)
                {
                    CobroMedioPago cobroMedioPago = new CobroMedioPago();
                    cobroMedioPago.IdMedioPago = fmp.IdMedioPago;
                    cobroMedioPago.Monto = fmp.Monto;
                    cobroMedioPago.NumeroCheque = fmp.NumeroCheque;
                    cobroMedioPago.Ultimos4Digitos = fmp.Ultimos4Digitos;
                    cobroMedioPago.Comprobante = fmp.Comprobante;
                    cobro.listaCobroMedioPago.Add(cobroMedioPago);
                }

                // The cash register, timestamp and state code are set just before saving, so they
                // reflect the moment of registration.
                cobro.Caja = datosSesion.UsuarioSistema.Caja;
                cobro.IdCaja = datosSesion.UsuarioSistema.Caja.IdCaja;
                cobro.FechaRegistro = DateTime.Now;
                cobro.Estado = "02";
                
                // Accion is passed along with the payment. If this call throws, the handler below
                // reports it, and cobro keeps its lines and methods for another attempt.
                cobroLogicaNegocio.RegistrarCobro(cobro, datosSesion.Accion);
                modificoDatos = false;
                // After a successful save, the lines are cleared and the total recomputed to 0.
                // Nuevo then reloads the payments list, so the new payment appears in it.
                listaCobroCuentaPorCobrar.Clear();
                dgCobroCuentaPorCobrar.Items.Refresh();
                CalcularTotalesCobro();
                MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);
                Nuevo();
              
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void dgCobroCuentaPorCobrar_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits are ignored; only committed edits of bound columns are processed.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                DataGridBoundColumn column = e.Column as DataGridBoundColumn;
                if (column != null)
                {
                    CobroCuentaPorCobrarLogicaNegocio cobroCuentaPorCobrarLogicaNegocio = new CobroCuentaPorCobrarLogicaNegocio();
                    var cobroCuentaPorCobrar = (CobroCuentaPorCobrar)dgCobroCuentaPorCobrar.SelectedItem;
                    // The selected row is matched back to its list entry by IdCuentaPorCobrar.
                    // Single requires exactly one match, so a missing or duplicated id throws.
                    cobroCuentaPorCobrar = listaCobroCuentaPorCobrar.Single(x => x.IdCuentaPorCobrar == cobroCuentaPorCobrar.IdCuentaPorCobrar);
                    string bindingPath = ((System.Windows.Data.Binding)column.Binding).Path.Path;
                    int rowIndex = e.Row.GetIndex();
                    // The value is read from the editing TextBox rather than from the row, because
                    // this handler runs while the edit is still ending.
                    TextBox el = e.EditingElement as TextBox;

                    if (bindingPath == "MontoCobrado")
                    {
                        decimal montoCobrado;
                        // The colón sign is replaced with a space so that currency text such as
                        // ₡1200 can parse, since TryParse accepts surrounding whitespace. Text
                        // that still fails to parse leaves the row unchanged.
                        string montoCobradoString = el.Text.Replace('₡', ' ');
                        bool resultado = decimal.TryParse(montoCobradoString, out montoCobrado);
                        if (resultado)
                        {
                            cobroCuentaPorCobrar.MontoCobrado = montoCobrado;
                            // SaldoFinal is recomputed when the amount fits the balance. For
                            // example, SaldoInicial 5000 and MontoCobrado 1200 give SaldoFinal
                            // 3800. A negative amount or one over the balance resets MontoCobrado
                            // to 0 and SaldoFinal to SaldoInicial.
                            if (cobroCuentaPorCobrar.MontoCobrado >= 0 && cobroCuentaPorCobrar.MontoCobrado <= cobroCuentaPorCobrar.SaldoInicial)
                            {
                                cobroCuentaPorCobrar.SaldoFinal = cobroCuentaPorCobrar.SaldoInicial - cobroCuentaPorCobrar.MontoCobrado;
                            }
                            else
                            {
                                MessageBox.Show("El monto cobrado no puede ser negativo ni mayor al saldo inicial. ", "Mensaje de Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                                cobroCuentaPorCobrar.MontoCobrado = 0;
                                cobroCuentaPorCobrar.SaldoFinal = cobroCuentaPorCobrar.SaldoInicial;
                            }
                        }
                    }

                    // The total is recomputed after any committed bound-column edit, not only
                    // after amount edits.
                    CalcularTotalesCobro();
                }
            }
        }

        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtFiltrar.Text))
                {
                    // Keeps payments whose IdCobro starts with the typed text, ignoring case;
                    // typing 12 keeps ids 12, 120 and 1234.
                    var lista = listaCobros.Where(c => c.IdCobro.ToString().StartsWith(txtFiltrar.Text, true, System.Globalization.CultureInfo.CurrentCulture));
                    dgCobro.ItemsSource = lista.ToList();
                }
                else
                {
                    // An empty box restores the full list loaded by CargarDataGrid.
                    dgCobro.ItemsSource = listaCobros;
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void dgCobro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                CobroCuentaPorCobrarLogicaNegocio cobroCuentaPorCobrarLogicaNegocio = new CobroCuentaPorCobrarLogicaNegocio();
                // Both selecting and deselecting put the screen in mode "02", so
                // CalcularTotalesCobro stops recomputing until Nuevo sets "01" again.
                datosSesion.Accion = "02";
                // cobro must be set before the SelectedValue assignment below, because
                // cbCliente_SelectionChanged reads cobro.IdCobro in mode "02".
                cobro = (Cobro)dgCobro.SelectedItem;
                if (cobro != null)
                {
                    listaCobroCuentaPorCobrar = cobroCuentaPorCobrarLogicaNegocio.Consultar(new CobroCuentaPorCobrar() { IdCobro = cobro.IdCobro });
                    dgCobroCuentaPorCobrar.ItemsSource = listaCobroCuentaPorCobrar;
                    // This assignment raises cbCliente_SelectionChanged, which reloads the same
                    // lines for this payment and fills the identification label.
                    cbCliente.SelectedValue = cobro.IdCliente;
                    lblTotalCobrado.Content = cobro.Monto.Value.ToString("C");
                }
                else
                {
                    listaCobroCuentaPorCobrar.Clear();
                    dgCobroCuentaPorCobrar.ItemsSource = null;
                }

                dgCobroCuentaPorCobrar.Items.Refresh();
                // A saved payment is read-only here, so the detail controls are disabled in both
                // branches.
                InhabilitarControlesDetalle(true);
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void cbCliente_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                CuentaPorCobrarLogicaNegocio cuentaPorCobrarLogicaNegocio = new CuentaPorCobrarLogicaNegocio();
                Cliente cliente = (Cliente)cbCliente.SelectedItem;

                if (cliente != null)
                {
                    if (datosSesion.Accion == "01")
                    {
                        // Only receivables with a positive balance are offered. Each becomes a
                        // line that starts with nothing collected, so SaldoFinal equals
                        // SaldoInicial until an amount is typed.
                        var listaCuentasPorCobrar = cuentaPorCobrarLogicaNegocio.Consultar(new CuentaPorCobrar() { IdCliente = cliente.IdCliente })
                            .Where(x => x.Saldo > 0).ToList();
                        listaCobroCuentaPorCobrar.Clear();
                        // ItemsSource is detached while the list is rebuilt, then reattached below
                        // and followed by Items.Refresh, so the grid shows the new rows.
                        dgCobroCuentaPorCobrar.ItemsSource = null;

                        foreach (var item in listaCuentasPorCobrar)
                        {
                            var newItem = new CobroCuentaPorCobrar();
                            newItem.IdCuentaPorCobrar = item.IdCuentaPorCobrar;
                            newItem.SaldoInicial = item.Saldo;
                            newItem.MontoCobrado = 0;
                            newItem.SaldoFinal = item.Saldo;
                            listaCobroCuentaPorCobrar.Add(newItem);
                        }
                    }
                    else if (datosSesion.Accion == "02")
                    {
                        CobroCuentaPorCobrarLogicaNegocio cobroCuentaPorCobrarLogicaNegocio = new CobroCuentaPorCobrarLogicaNegocio();
                        listaCobroCuentaPorCobrar.Clear();
                        dgCobroCuentaPorCobrar.ItemsSource = null;
                        // In mode "02", the lines come from the saved payment in cobro rather than
                        // from the customer's receivables.
                        listaCobroCuentaPorCobrar = cobroCuentaPorCobrarLogicaNegocio.Consultar(new CobroCuentaPorCobrar() { IdCobro = cobro.IdCobro });
                    }

                    dgCobroCuentaPorCobrar.ItemsSource = listaCobroCuentaPorCobrar;
                    lblIdentificacion.Content = cliente.Identificacion;
                }
                else
                {
                    lblIdentificacion.Content = "";
                    listaCobroCuentaPorCobrar.Clear();
                    dgCobroCuentaPorCobrar.ItemsSource = null;
                }

                dgCobroCuentaPorCobrar.Items.Refresh();
                // Changing the customer resets every line's amount, so in mode "01" the total
                // drops to 0.
                CalcularTotalesCobro();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void btnCobroNuevo_Click(object sender, RoutedEventArgs e)
        {
            // Discards any unsaved lines and starts a new payment.
            Nuevo();
        }


        private void btnPagar_Click(object sender, RoutedEventArgs e)
        {
            // Validation, the payment window and saving all happen in Pagar.
            Pagar();
        }
    }
}
