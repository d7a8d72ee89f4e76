/*
 * Maintains customers in a WPF form: a grid lists every customer, and a form shows either a new
 * customer or the one picked in the grid, which is saved or deleted through ClienteLogicaNegocio.
 * The control is its own DataContext and raises PropertyChanged whenever the Cliente property is
 * replaced. Two flags track unsaved edits: tomarEncuentaCambios decides whether control change
 * events count, and modificoDatos records that one did. Handlers turn the gate off around changes
 * made from code. datosSesion.Accion holds the mode ("01" new, "02" editing) that is passed to
 * RegistrarCliente, and "03" is passed for deletion. The province, canton and district combos
 * cascade, so reloading a parent reloads its children.
 */
using Entidades;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCMantenimientoCliente.xaml
    /// </summary>
    public partial class UCMantenimientoCliente : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared session object: this control registers itself as its ControlAcual, and its Accion
        /// value tells Guardar which operation to request.
        /// </summary>
        DatosSesion datosSesion;
        /// <summary>
        /// Every customer, sorted by Nombre, as last loaded by CargarDataGrid; the name filter
        /// builds its subsets from this list without querying again.
        /// </summary>
        List<BelbeFen.PuntoVenta.Entidades.Cliente> listaClientes;
        Cliente cliente;
        /// <summary>
        /// modificoDatos becomes true when a tracked change happens while tomarEncuentaCambios is
        /// true; handlers clear tomarEncuentaCambios while they fill or replace data from code.
        /// </summary>
        bool modificoDatos, tomarEncuentaCambios;

        /// <summary>
        /// constructor por defecto
        /// </summary>
        public UCMantenimientoCliente(DatosSesion datosSesion)
        {
            // The named controls exist only after InitializeComponent, so every later step that
            // touches them must come after it.
            InitializeComponent();
            this.datosSesion = datosSesion;
            // Pointing the DataContext at the control itself lets XAML bindings reach the Cliente
            // property and hear its PropertyChanged.
            this.datosSesion.ControlAcual = this;
            DataContext = this;
            // Nuevo loads the grid and a blank customer with defaults before the combos have
            // items; the combos are filled afterwards.
            Nuevo();
            // Tracking is off while the combos are filled, so their first SelectionChanged events
            // are not counted as edits. It is on again once they are filled.
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarComboTipoIdentificacion();
            CargarComboProvincia();
            CargarComboEstado();
            CargarComboCredito();
            tomarEncuentaCambios = true;
        }

        /// <summary>
        /// aca se cargan todos los combos que tienen datos estaticos
        /// </summary>
        protected void CargarComboTipoIdentificacion()
        {
            // Two entries share the value "03". Because SelectedValuePath is Valor, selecting by
            // value alone cannot tell which residence entry is meant.
            List<Utilitaria<string>> Lista = new List<Utilitaria<string>>();
            Lista.Add(new Utilitaria<string>("01", "Nacional"));
            Lista.Add(new Utilitaria<string>("02", "Jurídica"));
            Lista.Add(new Utilitaria<string>("03", "Residencia (DIMEX)(11)"));
            Lista.Add(new Utilitaria<string>("03", "Residencia (DIMEX)(12)"));
            Lista.Add(new Utilitaria<string>("04", "Extranjero (NITE)"));
            cbTipoIdentificacion.ItemsSource = Lista;
            cbTipoIdentificacion.DisplayMemberPath = "Descripcion";
            cbTipoIdentificacion.SelectedValuePath = "Valor";

        }

        /// <summary>
        /// Fetches all customers, sorts them by Nombre and replaces the grid source. On an
        /// exception the error goes to ManejoExcepciones, and listaClientes and the grid keep their
        /// previous contents.
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                ClienteLogicaNegocio clienteLogicaNegocio = new ClienteLogicaNegocio();
                // ToList materializes the sorted result once, so the filter and the discard paths
                // reuse it instead of querying again.
                listaClientes = clienteLogicaNegocio.ObtenerTodos().OrderBy(x => x.Nombre).ToList();
                dgClientes.ItemsSource = listaClientes;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Fills provinces and then cascades right away to cantons; at that moment no province is
        /// selected, so the canton query runs with province id 0.
        /// </summary>
        protected void CargarComboProvincia()
        {
            try
            {
                ProvinciaLogicaNegocio lnProvincia = new ProvinciaLogicaNegocio();
                cbProvincia.ItemsSource = lnProvincia.ObtenerTodos();
                cbProvincia.DisplayMemberPath = "Nombre";
                cbProvincia.SelectedValuePath = "IdProvincia";
                CargarComboCanton();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Loads the cantons of the selected province, then reloads districts so they match the new
        /// canton list.
        /// </summary>
        protected void CargarComboCanton()
        {
            try
            {
                Provincia provincia = (Provincia)cbProvincia.SelectedItem;
                // With no province selected the filter uses id 0, so the canton list holds
                // whatever Consultar returns for that id.
                int idProvincia = (provincia != null) ? (int)provincia.IdProvincia : 0;

                CantonLogicaNegocio lnCanton = new CantonLogicaNegocio();
                cbCanton.ItemsSource = lnCanton.Consultar(new Canton() { IdProvincia = idProvincia });
                cbCanton.DisplayMemberPath = "Nombre";
                cbCanton.SelectedValuePath = "IdCanton";
                CargarComboDistrito();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Filters districts by both the selected province and the selected canton, using 0 for
        /// whichever is not selected.
        /// </summary>
        protected void CargarComboDistrito()
        {
            try
            {
                Provincia provincia = (Provincia)cbProvincia.SelectedItem;
                Canton canton = (Canton)cbCanton.SelectedItem;

                int idProvincia = (provincia != null) ? (int)provincia.IdProvincia : 0;
                int idCanton = (canton != null) ? (int)canton.IdCanton : 0;

                DistritoLogicaNegocio LnDistrito = new DistritoLogicaNegocio();
                cbDistrito.ItemsSource = LnDistrito.Consultar(new Distrito() { IdProvincia = idProvincia, IdCanton = idCanton });
                cbDistrito.DisplayMemberPath = "Nombre";
                cbDistrito.SelectedValuePath = "IdDistrito";
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Maps the customer's boolean Estado to the texts Activo (true) and Inactivo (false); the
        /// credit combo below maps Credito the same way to Si and No.
        /// </summary>
        protected void CargarComboEstado()
        {
            List<Utilitaria<bool>> Lista = new List<Utilitaria<bool>>();
            Lista.Add(new Utilitaria<bool>(true, "Activo"));
            Lista.Add(new Utilitaria<bool>(false, "Inactivo"));

            cbEstado.ItemsSource = Lista;
            cbEstado.DisplayMemberPath = "Descripcion";
            cbEstado.SelectedValuePath = "Valor";
        }

        protected void CargarComboCredito()
        {
            List<Utilitaria<bool>> Lista = new List<Utilitaria<bool>>();
            Lista.Add(new Utilitaria<bool>(true, "Si"));
            Lista.Add(new Utilitaria<bool>(false, "No"));

            cbTieneCredito.ItemsSource = Lista;
            cbTieneCredito.DisplayMemberPath = "Descripcion";
            cbTieneCredito.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Marca que los datos fueron modificados sin guardar
        /// </summary>
        protected void ModificoDatos()
        {
            // Edits count only while the gate is open. The green colour appears only in edit mode
            // "02", so editing a new customer sets the flag but leaves the colours black.
            if (tomarEncuentaCambios)
            {
                modificoDatos = true;
                if (datosSesion.Accion == "02") //solo cuando modifica
                {
                    CambiarColorControles(Brushes.Green);
                }
            }
        }

        /// <summary>
        /// Resets the form to a new customer. It clears the filter, deselects the grid, switches to
        /// mode "01", creates a customer with Estado true, Credito false and type "01", reloads the
        /// grid and paints the form black. It does not clear modificoDatos itself, so callers that
        /// need a clean state clear it first.
        /// </summary>
        protected void Nuevo()
        {
            try
            {
                txtFiltrar.Text = "";
                tomarEncuentaCambios = false;
                // Deselecting makes dgClientes_SelectionChanged see no selected row and return
                // early, so it does not load a customer or change the mode.
                dgClientes.UnselectAll();
                datosSesion.Accion = "01"; //nuevo            
                Cliente = new Cliente();
                // Replacing Cliente refreshes the bound controls, and their change events fire
                // while the gate is still closed, so they do not count as edits.
                tomarEncuentaCambios = false;
                Cliente.Estado = true;
                Cliente.Credito = false;
                Cliente.TipoIdentificacion = "01";
                CargarDataGrid();
                CambiarColorControles(Brushes.Black);
                tomarEncuentaCambios = true;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }

        }

        /// <summary>
        /// Copies the values of key controls into Cliente explicitly so their validation rules run,
        /// then checks the masks and the validation errors. Only when everything passes does it
        /// write the identification without dashes, call RegistrarCliente with the current Accion
        /// and reset to a new customer. It returns whether the save went through, and returns false
        /// on any exception.
        /// </summary>
        private bool Guardar()
        {
            bool valido = true;
            ClienteLogicaNegocio clienteLogicaNegocio = null;
            try
            {
                clienteLogicaNegocio = new ClienteLogicaNegocio();
                BindingExpression be = cbTipoIdentificacion.GetBindingExpression(ComboBox.SelectedValueProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
                be = cbEstado.GetBindingExpression(ComboBox.SelectedValueProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
                be = txtIdentificacion.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
                be = txtNombre.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
                // Email is validated only when it is not empty, so a blank email never makes the
                // form invalid; its binding is still pushed just below so the blank value reaches
                // Cliente.
                if (!string.IsNullOrEmpty(txtCorreoElectronico.Text))
                {
                    be = txtCorreoElectronico.GetBindingExpression(TextBox.TextProperty);
                    if (be != null)
                    {
                        be.UpdateSource();
                    }
                    valido = Validation.GetErrors(txtCorreoElectronico).Count == 0;
                }
                be = txtCorreoElectronico.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }

                //le da formatod ecestar vacio a los campso que no esten 100% completos
                if (string.IsNullOrEmpty(txtTelefono.Text.Replace("-", "").ToString().Replace("_", "")))
                {
                    // Text made only of the mask characters '-' and '_' counts as empty and is
                    // stored as "". A partly typed number still has digits after stripping but
                    // leaves the mask incomplete, so it turns the border red and fails validation.
                    Cliente.Telefono = "";
                }
                else
                {
                    if (txtTelefono.IsMaskCompleted == false)
                    {
                        txtTelefono.BorderBrush = Brushes.Red;
                        valido = false;
                    }
                }

                if (string.IsNullOrEmpty(txtIdentificacion.Text.Replace("-", "").ToString().Replace("_", "")))
                {
                    // Clearing the text fires txtIdentificacion_TextChanged, which sets the border
                    // to gray. The red border is therefore applied after this point so it stays
                    // visible.
                    txtIdentificacion.Text = "";
                }

                if (txtIdentificacion.IsMaskCompleted == false)
                {
                    txtIdentificacion.BorderBrush = Brushes.Red;
                }

                // An empty identification never completes its mask, so the identification is
                // required, while the phone is optional.
                valido = valido && txtIdentificacion.IsMaskCompleted
                        && Validation.GetErrors(cbTipoIdentificacion).Count == 0
                        && Validation.GetErrors(txtIdentificacion).Count == 0
                        && Validation.GetErrors(cbEstado).Count == 0
                        && Validation.GetErrors(txtNombre).Count == 0;

                if (valido)
                {
                    // Strips the mask's dashes before saving; with type "01" the text
                    // "1-2345-6789" is stored as "123456789".
                    Cliente.Identificacion = txtIdentificacion.Text.Replace("-", "");
                    // Accion is "01" for a new customer or "02" for an edited one, as set by Nuevo
                    // or by selecting a grid row.
                    clienteLogicaNegocio.RegistrarCliente(Cliente, datosSesion.Accion);
                    // Nuevo does not clear this flag, so it is cleared here; otherwise a later
                    // grid selection would ask again to save data that is already stored.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // A failed save reports false, so dgClientes_SelectionChanged keeps the current
                // customer loaded instead of switching rows.
                valido = false;
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                clienteLogicaNegocio = null;
            }

            return valido;

        }

        /// <summary>
        /// Sets the text colour of every form field at once: green marks an existing customer with
        /// unsaved edits, and black marks a clean form.
        /// </summary>
        protected void CambiarColorControles(Brush color)
        {
            txtIdentificacion.Foreground = color;
            cbTipoIdentificacion.Foreground = color;
            cbEstado.Foreground = color;
            txtNombre.Foreground = color;
            cbTieneCredito.Foreground = color;
            txtTelefono.Foreground = color;
            txtCorreoElectronico.Foreground = color;
            cbProvincia.Foreground = color;
            cbCanton.Foreground = color;
            cbDistrito.Foreground = color;
            txtOtrasSennas.Foreground = color;
        }

        #region Eventos

        /// <summary>
        /// Keeps the customers whose Nombre starts with the typed text, ignoring case under the
        /// current culture; for example, "ma" keeps both "María" and "Mario". Empty text restores
        /// the full list.
        /// </summary>
        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {

            try
            {
                if (!string.IsNullOrEmpty(txtFiltrar.Text))
                {
                    var lstRetorno = listaClientes.Where(c => c.Nombre.ToString().StartsWith(txtFiltrar.Text,
                        true, CultureInfo.CurrentCulture));
                    dgClientes.ItemsSource = lstRetorno.ToList();
                }
                else
                {
                    dgClientes.ItemsSource = listaClientes;
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Uses the same save-or-discard prompt as dgClientes_SelectionChanged, but it reads the
        /// selected row after any save or reload, and it switches to that row and mode "02"
        /// whatever Guardar returns.
        /// </summary>
        private void dgCajas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                bool pasoValidacion = true;
                if (modificoDatos)
                {
                    if (MessageBox.Show("¿Desea guardar los cambios?", "Validación de datos", MessageBoxButton.YesNo, MessageBoxImage.Question)
                                   == MessageBoxResult.Yes)
                    {
                        pasoValidacion = Guardar();
                    }
                    else
                    {
                        // Discarding reloads the grid from the store. The form edits the grid's
                        // own objects, so the reload drops any values already pushed into the
                        // selected customer.
                        tomarEncuentaCambios = false;
                        modificoDatos = false;
                        CargarDataGrid();
                        modificoDatos = false;
                    }
                }
                tomarEncuentaCambios = false;
                Cliente = (Cliente)dgClientes.SelectedItem;
                modificoDatos = false;
                tomarEncuentaCambios = true;
                CambiarColorControles(Brushes.Black);
                datosSesion.Accion = "02";
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            Guardar();
        }

        /// <summary>
        /// Works only when a grid row is selected; the loaded Cliente is then that row. After
        /// confirmation it sends the customer with action "03", clears the edit flag and resets to
        /// a new customer.
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {

            ClienteLogicaNegocio clienteLogicaNegocio = null;
            try
            {
                if (dgClientes.SelectedItem != null)
                {
                    if (MessageBox.Show("¿Seguro que desea eliminar el cliente?",
                               "Mensaje de confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question)
                    == MessageBoxResult.No)
                    {
                        return;
                    }
                    clienteLogicaNegocio = new ClienteLogicaNegocio();
                    clienteLogicaNegocio.RegistrarCliente(Cliente, "03");
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                clienteLogicaNegocio = null;
            }
        }

        /// <summary>
        /// cuando cambia el tipo de identificacion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbTerminal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picks the identification mask for the chosen type: "01" uses 9 digits, "02" and "04"
            // use 10 digits, and "03" uses 11 or 12 digits. An unknown type leaves the current
            // mask unchanged. The identification value is saved, blanked while the mask changes,
            // and then restored.
            ModificoDatos();
            if (Cliente != null)
            {
                var temporal = Cliente.Identificacion;
                Cliente.Identificacion = "";
                if (Cliente.TipoIdentificacion == "01")
                {
                    txtIdentificacion.Mask = "0-0000-0000";
                }
                else if (Cliente.TipoIdentificacion == "02")
                {
                    txtIdentificacion.Mask = "0-000-000000";
                }
                else if (Cliente.TipoIdentificacion == "03")
                {
                    // Both DIMEX entries share the value "03", so the value cannot tell them
                    // apart. The selected entry's text picks the mask: 11 digits for "(11)" and 12
                    // digits for "(12)". The combo's Text still holds the previous entry here.
                    if ((cbTipoIdentificacion.SelectedItem as Utilitaria<string>)?.Descripcion == "Residencia (DIMEX)(11)")
                    {
                        txtIdentificacion.Mask = "00000000000";
                    }
                    else
                    {
                        txtIdentificacion.Mask = "000000000000";
                    }
                }
                else if (Cliente.TipoIdentificacion == "04")
                {
                    txtIdentificacion.Mask = "0000000000";
                }
                Cliente.Identificacion = temporal;
                // Writing the text back lays the stored identification out under the new mask;
                // this also fires txtIdentificacion_TextChanged, which may count as an edit.
                txtIdentificacion.Text = Cliente.Identificacion;
            }

        }

        private void txtNombre_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void cbTieneCredito_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void txtTelefono_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void txtMontoApertura_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void cbEstado_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void txtOtrasSennas_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void cbDistrito_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }

        /// <summary>
        /// Changing the canton reloads the districts filtered by the new canton, so the district
        /// chosen before no longer appears in the list.
        /// </summary>
        private void cbCanton_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
            CargarComboDistrito();
        }

        /// <summary>
        /// Changing the province reloads the cantons, and through them the districts, so both lower
        /// levels follow the new province.
        /// </summary>
        private void cbProvincia_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
            CargarComboCanton();
        }

        private void txtIdentificacion_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
            // Returns the border to gray once the user types, undoing the red border that Guardar
            // set for an incomplete mask.
            txtIdentificacion.BorderBrush = Brushes.Gray;
        }

        private void txtTelefono_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
            // Returns the phone border to gray once the user types, undoing the red border that
            // Guardar set.
            txtTelefono.BorderBrush = Brushes.Gray;
        }

        private void dgClientes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The clicked row is kept before saving or reloading, which clear the selection.
                // With no row selected (Nuevo, a reload or the filter) the loaded customer and the
                // action stay as they are.
                Cliente seleccionado = (Cliente)dgClientes.SelectedItem;
                if (seleccionado == null)
                    return;
                bool pasoValidacion = true;
                if (modificoDatos)
                {
                    if (MessageBox.Show("¿Desea guardar los cambios?", "Validación de datos", MessageBoxButton.YesNo, MessageBoxImage.Question)
                                   == MessageBoxResult.Yes)
                    {
                        pasoValidacion = Guardar();
                    }
                    else
                    {
                        tomarEncuentaCambios = false;
                        modificoDatos = false;
                        CargarDataGrid();
                        modificoDatos = false;
                    }
                }
                // When the save fails, the edited customer stays loaded with its unsaved values
                // and the mode does not change.
                if (pasoValidacion)
                {
                    tomarEncuentaCambios = false;
                    // The edit action "02" is set here, and Guardar and ModificoDatos rely on it.
                    Cliente = seleccionado;
                    // Selecting by value picks the first "03" entry, so a residence customer gets
                    // the entry of its identification's length: index 2 is "(11)", 3 is "(12)".
                    if (Cliente.TipoIdentificacion == "03")
                        cbTipoIdentificacion.SelectedIndex = Cliente.Identificacion?.Length == 12 ? 3 : 2;
                    // The new customer came in with the gate closed, so the form starts clean;
                    // clearing the flag here also drops the state left by the save or discard
                    // above.
                    modificoDatos = false;
                    tomarEncuentaCambios = true;
                    // A freshly loaded customer has no edits yet, so the form goes back to black
                    // until ModificoDatos turns it green.
                    CambiarColorControles(Brushes.Black);
                    datosSesion.Accion = "02";
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        #endregion
        /// <summary>
        /// Backing property for the form. The setter skips the update when value == cliente, and
        /// otherwise raises PropertyChanged named "Cliente" through CallerMemberName, so the bound
        /// fields refresh.
        /// </summary>
        public BelbeFen.PuntoVenta.Entidades.Cliente Cliente
        {
            get { return cliente; }
            set
            {
                if (value == cliente) return;
                cliente = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot make the call fail.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region keydow
        /// <summary>
        /// Enter moves focus in a fixed order: type, identification, name, credit, phone, email,
        /// province, canton, district, other directions, status, and finally the save button.
        /// </summary>
        private void cbTipoIdentificacion_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtIdentificacion);
            }
        }

        private void txtIdentificacion_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtNombre);
            }
        }

        private void txtNombre_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbTieneCredito);
            }
        }

        private void cbTieneCredito_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtTelefono);
            }
        }

        private void txtTelefono_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtCorreoElectronico);
            }
        }

        private void txtCorreoElectronico_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbProvincia);
            }
        }

        private void cbProvincia_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbCanton);
            }
        }

        private void cbCanton_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbDistrito);
            }
        }

        private void cbDistrito_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtOtrasSennas);
            }
        }

        private void txtOtrasSennas_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbEstado);
            }
        }

        private void cbEstado_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Status is the last field in the chain, so Enter here moves focus to the save
                // button.
                Keyboard.Focus(btnGuardar);
            }
        }
        #endregion
    }
}
