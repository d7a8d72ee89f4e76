/*
 * Edits a new client (Cliente) in a dialog window and saves it through ClienteLogicaNegocio. The
 * session constructor sets session Accion to "01" and starts a fresh Cliente with Estado true and
 * Credito false. It also fills fixed lists for identification type, status and credit, plus
 * province, canton and district combos that cascade from the business layer. The control is its
 * own DataContext and raises change notification for Cliente, so the XAML bindings follow
 * whichever object is assigned. Guardar pushes pending bindings, checks masks and validation
 * errors, and only then registers the client and closes the window. Cancel closes it so that
 * ObtenerCliente returns null.
 */
using Entidades;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCDetalleCliente.xaml
    /// </summary>
    public partial class UCDetalleCliente : UserControl, INotifyPropertyChanged
    {
        private DatosSesion datosSesion;
        /// <summary>
        /// Backing field of Cliente; Guardar writes Telefono and Identificacion straight into it
        /// before saving.
        /// </summary>
        private Cliente cliente;
        public bool modificoDatos;
        /// <summary>
        /// Nuevo holds this false while it replaces Cliente and sets its defaults, then sets it to
        /// true; the constructor sets it false again afterwards.
        /// </summary>
        public bool tomarEncuentaCambios;
        /// <summary>
        /// Hosting window; a successful Guardar and Cancel both close it.
        /// </summary>
        public Window window;
        /// <summary>
        /// True only after Cancel, which makes ObtenerCliente discard the client; a successful
        /// Guardar sets it back to false.
        /// </summary>
        private bool canceloOperacion;

        public UCDetalleCliente(DatosSesion datosSesion, Window window)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            this.window = window;
            CargarComboTipoIdentificacion();
            canceloOperacion = false;
            // Nuevo writes datosSesion.Accion, so it has to run after datosSesion is stored.
            Nuevo();
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarComboProvincia();
            CargarComboEstado();
            CargarComboCredito();

        }

        /// <summary>
        /// Loads nothing; datosSesion, window and Cliente stay null.
        /// </summary>
        public UCDetalleCliente()
        {
            InitializeComponent();

        }

        protected void CargarComboTipoIdentificacion()
        {
            List<Utilitaria<string>> listaUtilitaria = new List<Utilitaria<string>>();
            listaUtilitaria.Add(new Utilitaria<string>("01", "Nacional"));
            listaUtilitaria.Add(new Utilitaria<string>("02", "Jurídica"));
            // Both DIMEX entries share the value "03", so SelectedValue alone cannot tell the
            // 11-digit and 12-digit forms apart; cbTipoIdentificacion_SelectionChanged uses the
            // selected item's Descripcion for that.
            listaUtilitaria.Add(new Utilitaria<string>("03", "Residencia (DIMEX)(11)"));
            listaUtilitaria.Add(new Utilitaria<string>("03", "Residencia (DIMEX)(12)"));
            listaUtilitaria.Add(new Utilitaria<string>("04", "Extranjero (NITE)"));

            cbTipoIdentificacion.ItemsSource = listaUtilitaria;


            cbTipoIdentificacion.DisplayMemberPath = "Descripcion";
            cbTipoIdentificacion.SelectedValuePath = "Valor";

        }

        /// <summary>
        /// Meant to be read after the window closes: it gives the bound client, or clears the field
        /// and returns null when Cancel was pressed.
        /// </summary>
        public Cliente ObtenerCliente()
        {
            if (this.canceloOperacion)
            {
                this.cliente = null;
            }
            return cliente;
        }

        protected void CargarComboProvincia()
        {
            try
            {
                ProvinciaLogicaNegocio proviciLN = new ProvinciaLogicaNegocio();

                cbProvincia.ItemsSource = proviciLN.ObtenerTodos();
                cbProvincia.DisplayMemberPath = "Nombre";
                cbProvincia.SelectedValuePath = "IdProvincia";
                // Each load reloads the next level for the current selection, so cantons follow
                // the province and districts follow the canton.
                CargarComboCanton();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarComboCanton()
        {
            try
            {
                Provincia pro = (Provincia)cbProvincia.SelectedItem;

                // With no province selected, the filter uses id 0.
                int idPro = pro == null ? 0 : pro.IdProvincia.Value;

                CantonLogicaNegocio canonLN = new CantonLogicaNegocio();

                Canton can = new Canton();
                can.IdProvincia = idPro;

                cbCanton.ItemsSource = canonLN.Consultar(can);
                cbCanton.DisplayMemberPath = "Nombre";
                cbCanton.SelectedValuePath = "IdCanton";
                CargarComboDistrito();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarComboDistrito()
        {
            try
            {
                Provincia pro = (Provincia)cbProvincia.SelectedItem;
                Canton can = (Canton)cbCanton.SelectedItem;

                int idPro = pro == null ? 0 : pro.IdProvincia.Value;
                // Both ids go into the filter; for example, province 1 and canton 3 ask for the
                // districts of canton 3 in province 1, and an unselected level becomes 0.
                int idCan = can == null ? 0 : can.IdCanton.Value;

                DistritoLogicaNegocio distritoLN = new DistritoLogicaNegocio();

                Distrito dis = new Distrito();
                dis.IdProvincia = idPro;
                dis.IdCanton = idCan;

                cbDistrito.ItemsSource = distritoLN.Consultar(dis);
                cbDistrito.DisplayMemberPath = "Nombre";
                cbDistrito.SelectedValuePath = "IdDistrito";
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarComboEstado()
        {
            List<Utilitaria<bool>> listaUtilitaria = new List<Utilitaria<bool>>();
            listaUtilitaria.Add(new Utilitaria<bool>(true, "Activo"));
            listaUtilitaria.Add(new Utilitaria<bool>(false, "Inactivo"));

            // SelectedValue of the status combo is the bool Valor, not the text.
            cbEstado.ItemsSource = listaUtilitaria;
            cbEstado.DisplayMemberPath = "Descripcion";
            cbEstado.SelectedValuePath = "Valor";
        }

        protected void CargarComboCredito()
        {
            List<Utilitaria<bool>> listaUtilitaria = new List<Utilitaria<bool>>();
            listaUtilitaria.Add(new Utilitaria<bool>(true, "Si"));
            listaUtilitaria.Add(new Utilitaria<bool>(false, "No"));

            cbTieneCredito.ItemsSource = listaUtilitaria;
            cbTieneCredito.DisplayMemberPath = "Descripcion";
            cbTieneCredito.SelectedValuePath = "Valor";
        }

        protected void Nuevo()
        {
            try
            {

                tomarEncuentaCambios = false;
                // Accion "01" is the value Guardar later passes to RegistrarCliente.
                datosSesion.Accion = "01";

                // Assigning through the property raises PropertyChanged, so the bindings move to
                // the new object before its defaults are set.
                Cliente = new BelbeFen.PuntoVenta.Entidades.Cliente();
                tomarEncuentaCambios = false;

                this.Cliente.Estado = true;
                this.Cliente.Credito = false;

                tomarEncuentaCambios = true;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private bool Guardar()
        {
            bool datosCorrectos = true;
            ClienteLogicaNegocio clienteL = null;

            try
            {
                clienteL = new ClienteLogicaNegocio();

                // UpdateSource copies what the control shows into Cliente and runs binding
                // validation, so the Validation.GetErrors checks below see the current values; ?.
                // skips a control that has no binding.
                this.cbTipoIdentificacion.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                this.cbEstado.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                this.txtIdentificacion.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                this.txtNombre.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

                // An empty e-mail is not checked, so it never makes datosCorrectos false.
                if (!string.IsNullOrEmpty(txtCorreoElectronico.Text))
                {
                    this.txtCorreoElectronico.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    datosCorrectos = Validation.GetErrors(txtCorreoElectronico).Count == 0;
                }

                this.txtCorreoElectronico.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

                // The mask's '-' separators and '_' placeholders are stripped first: a phone
                // showing only those characters is saved as empty, while a partly typed one turns
                // the border red and fails the check.
                if (string.IsNullOrEmpty(txtTelefono.Text.Replace("-", "").ToString().Replace("_", "")))
                {
                    cliente.Telefono = "";
                }
                else if (!txtTelefono.IsMaskCompleted)
                {
                    txtTelefono.BorderBrush = Brushes.Red;
                    datosCorrectos = false;
                }
                // Identification text made only of placeholders is cleared, but the completed-mask
                // test below still decides datosCorrectos.
                if (string.IsNullOrEmpty(txtIdentificacion.Text.Replace("-", "").ToString().Replace("_", "")))
                {
                    txtIdentificacion.Text = "";
                }
                if (!txtIdentificacion.IsMaskCompleted)
                {
                    txtIdentificacion.BorderBrush = Brushes.Red;
                }

                // Keeps the earlier e-mail and phone result and also requires a complete
                // identification mask and no validation errors on type, identification, status and
                // name.
                datosCorrectos = datosCorrectos && txtIdentificacion.IsMaskCompleted
                    && Validation.GetErrors(cbTipoIdentificacion).Count == 0
                    && Validation.GetErrors(txtIdentificacion).Count == 0
                    && Validation.GetErrors(cbEstado).Count == 0
                    && Validation.GetErrors(txtNombre).Count == 0;
                if (datosCorrectos)
                {
                    // Identification is stored without hyphens; for example, "1-2345-6789" becomes
                    // "123456789".
                    cliente.Identificacion = txtIdentificacion.Text.Replace("-", "");
                    clienteL.RegistrarCliente(this.Cliente, this.datosSesion.Accion);

                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Reset so that ObtenerCliente returns the saved client rather than null.
                    this.canceloOperacion = false;
                    window.Close();

                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                clienteL = null;
            }

            return datosCorrectos;
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            // The bool result is not used; a failed check leaves the window open with the marked
            // fields.
            Guardar();
        }

        private void cbCanton_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CargarComboDistrito();
        }

        private void cbProvincia_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CargarComboCanton();
        }

        private void txtIdentificacion_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clears the red border that Guardar sets on an incomplete mask as soon as the user
            // edits.
            txtIdentificacion.BorderBrush = Brushes.Gray;
        }



        private void txtTelefono_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            txtTelefono.BorderBrush = Brushes.Gray;
        }

        public Cliente Cliente
        {
            get
            {
                return cliente;
            }
            set
            {
                // Assigning the same instance raises no notification, so bindings are not
                // refreshed.
                if (object.ReferenceEquals(value, cliente))
                    return;

                cliente = value;
                OnNotifyPropertyChanged("Cliente");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Enter moves focus in a fixed order: type, identification, name, credit, phone, e-mail,
        /// province, canton, district, other details, status, then the save button.
        /// </summary>
        private void cbTipoIdentificacion_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.txtIdentificacion);
            }
        }

        private void txtIdentificacion_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.txtNombre);
            }
        }

        private void txtNombre_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.cbTieneCredito);
            }
        }

        private void cbTieneCredito_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.txtTelefono);
            }
        }

        private void txtTelefono_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.txtCorreoElectronico);
            }
        }

        private void txtCorreoElectronico_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.cbProvincia);
            }
        }

        private void cbProvincia_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.cbCanton);
            }
        }

        private void cbCanton_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.cbDistrito);
            }
        }

        private void cbDistrito_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.txtOtrasSennas);
            }
        }

        private void txtOtrasSennas_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.cbEstado);
            }
        }

        private void cbEstado_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(this.btnGuardar);
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before Close so that ObtenerCliente, called after the window closes,
            // returns null.
            canceloOperacion = true;
            window.Close();
        }

        /// <summary>
        /// Picks the identification mask for the chosen type. The identification is kept aside
        /// while the mask changes and is then written back to both Cliente and the text box. Digit
        /// counts follow each mask: "01" gives 9 and "02" gives 10. DIMEX gives 11 or 12, and "04"
        /// gives 10.
        /// </summary>
        private void cbTipoIdentificacion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.Cliente != null)
            {

                var temIden = Cliente.Identificacion;
                Cliente.Identificacion = "";

                if (Cliente.TipoIdentificacion == "01")
                {
                    this.txtIdentificacion.Mask = "0-0000-0000";
                }
                else if (Cliente.TipoIdentificacion == "02")
                {
                    this.txtIdentificacion.Mask = "0-000-000000";
                }
                else if (Cliente.TipoIdentificacion == "03")
                {
                    // The combo's Text still holds the previous entry here; the selected entry
                    // tells the two "03" entries apart.
                    string existStr = (cbTipoIdentificacion.SelectedItem as Utilitaria<string>)?.Descripcion;

                    if (existStr == "Residencia (DIMEX)(11)")
                    {
                        this.txtIdentificacion.Mask = "00000000000";
                    }
                    else
                    {
                        this.txtIdentificacion.Mask = "000000000000";
                    }
                }
                else if (Cliente.TipoIdentificacion == "04")
                {
                    this.txtIdentificacion.Mask = "0000000000";
                }


                Cliente.Identificacion = temIden;
                txtIdentificacion.Text = Cliente.Identificacion;
            }
        }
    }
}
