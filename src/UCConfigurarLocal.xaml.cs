/*
 * Loads, edits and saves a single local record (IdLocal 1) and a single electronic-invoice issuer
 * record (IdEmisorFacturaElectronica 1), with the control acting as its own DataContext so XAML
 * bindings reach both objects. The constructor loads both records before filling the combos,
 * because the identification-type combo reads the loaded issuer. Selecting a province reloads the
 * cantons, which in turn reload the districts. Saving pushes pending bindings to the source,
 * validates, and may request a token to check the issuer's credentials. It then inserts or updates
 * each record, depending on whether one already exists, and closes the host window.
 */
using Comun;
using Entidades;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BelbeFen.UC
{
    public partial class UCConfigurarLocal : UserControl, INotifyPropertyChanged
    {
        #region "Atributos"

        /// <summary>
        /// Session data shared with the rest of the program; the constructor registers this control
        /// in it as the current control.
        /// </summary>
        private DatosSesion datosSesion;
        private EmisorFacturaElectronica emisorFacturaElectronica;
        private Local local;
        /// <summary>
        /// Host window; it is closed after a successful save and by the cancel button.
        /// </summary>
        private Window window;

        #endregion "Atributos"

        #region "Constructores"

        public UCConfigurarLocal(DatosSesion datosSesion, Window window)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            // Binding against the control itself lets XAML paths such as Local.* and
            // EmisorFacturaElectronica.* resolve, and the property setters raise PropertyChanged
            // when a load replaces either object.
            this.DataContext = this;
            this.window = window;
            // Order matters: the issuer must be loaded before CargarComboTipoIdentificacion, which
            // reads its TipoIdentificacion and Identificacion; the province load also cascades
            // into cantons and districts.
            CargarLocal();
            CargarEmisor();
            CargarComboTipoIdentificacion();
            CargarComboProvincia();
        }

        #endregion "Constructores"

        #region "Propiedades"

        /// <summary>
        /// The setter compares references, so only assigning a different instance notifies
        /// bindings; changing fields inside the same issuer object raises nothing here.
        /// </summary>
        public EmisorFacturaElectronica EmisorFacturaElectronica
        {
            get { return emisorFacturaElectronica; }
            set
            {
                if (value == this.emisorFacturaElectronica)
                    return;

                this.emisorFacturaElectronica = value;
                this.OnNotifyPropertyChanged("EmisorFacturaElectronica");
            }
        }

        public Local Local
        {
            get { return local; }
            set
            {
                if (value == this.local)
                    return;

                this.local = value;
                this.OnNotifyPropertyChanged("Local");
            }
        }

        #endregion "Propiedades"

        #region "Eventos"

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion "Eventos"

        #region "Métodos"

        /// <summary>
        /// Reads the local with id 1; when none is stored, it starts a blank one in memory that is
        /// only inserted by Guardar.
        /// </summary>
        protected void CargarLocal()
        {
            try
            {
                LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
                Local = localLogicaNegocio.Obtener(new PuntoVenta.Entidades.Local() { IdLocal = 1 });

                if (Local == null)
                {
                    Local = new Local();
                    // EmiteFacturaElectronica is read with .Value in Guardar, so a fresh record
                    // gets an explicit false instead of no value.
                    local.EmiteFacturaElectronica = false;
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Same pattern as CargarLocal, for the issuer; a missing record yields a new object with
        /// id 1 that Guardar inserts later, and only if the local issues electronic invoices.
        /// </summary>
        protected void CargarEmisor()
        {
            try
            {
                EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
                EmisorFacturaElectronica = emisorFacturaElectronicaLogicaNegocio.Obtener(new PuntoVenta.Entidades.EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
                if (EmisorFacturaElectronica == null)
                {
                    EmisorFacturaElectronica = new PuntoVenta.Entidades.EmisorFacturaElectronica();
                    EmisorFacturaElectronica.IdEmisorFacturaElectronica = 1;
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Fills the identification-type combo with five entries keyed by a two-character code;
        /// entries 2 and 3 both carry "03" and differ only in their description, which the mask
        /// logic in cbTipoIdentificacion_SelectionChanged relies on.
        /// </summary>
        protected void CargarComboTipoIdentificacion()
        {
            List<Utilitaria<string>> lista = new List<Utilitaria<string>>();

            lista.Add(new Utilitaria<string>("01", "Nacional"));
            lista.Add(new Utilitaria<string>("02", "Jurídica"));
            lista.Add(new Utilitaria<string>("03", "Residencia (DIMEX)(11)"));
            lista.Add(new Utilitaria<string>("03", "Residencia (DIMEX)(12)"));
            lista.Add(new Utilitaria<string>("04", "Extranjero (NITE)"));

            cbTipoIdentificacion.ItemsSource = lista;
            cbTipoIdentificacion.DisplayMemberPath = "Descripcion";
            cbTipoIdentificacion.SelectedValuePath = "Valor";

            // Selecting by value picks the first "03" entry, so a stored 12-digit residence
            // identification selects its own entry.
            if (EmisorFacturaElectronica != null && EmisorFacturaElectronica.TipoIdentificacion == "03" && EmisorFacturaElectronica.Identificacion?.Length == 12)
                cbTipoIdentificacion.SelectedItem = lista[3];
        }

        protected void CargarComboProvincia()
        {
            try
            {
                ProvinciaLogicaNegocio provinciaLogicaNegocio = new ProvinciaLogicaNegocio();
                cbProvincia.ItemsSource = provinciaLogicaNegocio.ObtenerTodos();
                cbProvincia.DisplayMemberPath = "Nombre";
                cbProvincia.SelectedValuePath = "IdProvincia";

                // Always starts on the first province; the explicit call below fills cantons for
                // whatever ended up selected, and an empty province list leaves SelectedItem null.
                cbProvincia.SelectedIndex = 0;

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
                Provincia elementoSeleccionado = (Provincia)cbProvincia.SelectedItem;
                // A missing province selection becomes id 0, so the canton query is still made,
                // with IdProvincia = 0.
                int idProvincia = elementoSeleccionado != null ? (int)elementoSeleccionado.IdProvincia : 0;

                CantonLogicaNegocio cantonLogicaNegocio = new CantonLogicaNegocio();
                cbCanton.ItemsSource = cantonLogicaNegocio.Consultar(new Canton() { IdProvincia = idProvincia });
                cbCanton.DisplayMemberPath = "Nombre";
                cbCanton.SelectedValuePath = "IdCanton";
                cbCanton.SelectedIndex = 0;

                // Reloading cantons always reloads districts, so the district list never stays
                // tied to a previous canton.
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
                Provincia elementoSeleccionadoProvincia = (Provincia)cbProvincia.SelectedItem;
                Canton elementoSeleccionadoCanton = (Canton)cbCanton.SelectedItem;
                int idProvincia = elementoSeleccionadoProvincia != null ? (int)elementoSeleccionadoProvincia.IdProvincia : 0;
                // Both ids go into the district query; either missing selection is sent as 0.
                int idCanton = elementoSeleccionadoCanton != null ? (int)elementoSeleccionadoCanton.IdCanton : 0;

                DistritoLogicaNegocio distritoLogicaNegocio = new DistritoLogicaNegocio();
                cbDistrito.ItemsSource = distritoLogicaNegocio.Consultar(new Distrito() { IdProvincia = idProvincia, IdCanton = idCanton });
                cbDistrito.DisplayMemberPath = "Nombre";
                cbDistrito.SelectedValuePath = "IdDistrito";
                cbDistrito.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarComboEstado()
        {
            List<Utilitaria<bool>> lista = new List<Utilitaria<bool>>();
            lista.Add(new Utilitaria<bool>(true, "Activo"));
            lista.Add(new Utilitaria<bool>(false, "Inactivo"));
        }

        /// <summary>
        /// Guarda los datos introducidos por el usuario en los controles de la ventana.
        /// </summary>
        private bool Guardar()
        {
            // Starts true so that, when the local does not issue electronic invoices, only the
            // local-name check below decides the result.
            bool esValido = true;

            try
            {
                LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
                EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();

                // Explicitly pushing the text to the source runs the binding's validation, so
                // Validation.GetErrors below reflects the current input.
                var bindingExpressionTextNombre = txtNombreLocal.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpressionTextNombre != null) bindingExpressionTextNombre.UpdateSource();

                // The issuer fields are pushed and checked only when the local is marked as
                // issuing electronic invoices; otherwise the issuer is neither validated nor
                // saved.
                if (local.EmiteFacturaElectronica.Value)
                {
                    var bindingExpressionTextEmisor = txtNombre.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();
                    
                    bindingExpressionTextEmisor = txtCorreoElectronico.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();
                    
                    bindingExpressionTextEmisor = txtUsuario.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();
                    
                    bindingExpressionTextEmisor = txtTelefono.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();

                    bindingExpressionTextEmisor = txtContrasenna.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();

                    bindingExpressionTextEmisor = txtPIN.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();

                    // The three location combos write their SelectedValue (province, canton and
                    // district ids) into the bound issuer fields.
                    bindingExpressionTextEmisor = cbProvincia.GetBindingExpression(Selector.SelectedValueProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();
                    
                    bindingExpressionTextEmisor = cbCanton.GetBindingExpression(Selector.SelectedValueProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();
                                  
                    bindingExpressionTextEmisor = cbDistrito.GetBindingExpression(Selector.SelectedValueProperty);
                    if (bindingExpressionTextEmisor != null) bindingExpressionTextEmisor.UpdateSource();

                    // A mask holding only hyphens and placeholder underscores, such as
                    // "_-____-____", reduces to an empty string and is cleared.
                    if (string.IsNullOrEmpty(txtIdentificacion.Text.Replace("-", "").ToString().Replace("_", "")))
                    {
                        txtIdentificacion.Text = "";
                    }

                    // The red border flags an incomplete identification;
                    // txtIdentificacion_TextChanged turns it back to gray on the next edit.
                    if (!txtIdentificacion.IsMaskCompleted)
                    {
                        txtIdentificacion.BorderBrush = System.Windows.Media.Brushes.Red;
                    }

                    // Valida el telefono
                    if(emisorFacturaElectronica.Telefono.ToString().Length < 8)
                    {
                        MessageBox.Show("Número de telefono incorrecto.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    // Valid only if the identification mask is complete and none of the listed
                    // issuer controls carries a binding error.
                    esValido = txtIdentificacion.IsMaskCompleted && Validation.GetErrors(cbTipoIdentificacion).Count == 0 &&
                        Validation.GetErrors(txtCorreoElectronico).Count == 0 && 
                        Validation.GetErrors(txtUsuario).Count == 0 && 
                        Validation.GetErrors(txtPIN).Count == 0 && 
                        Validation.GetErrors(cbProvincia).Count == 0 &&
                        Validation.GetErrors(cbCanton).Count == 0 && 
                        Validation.GetErrors(cbDistrito).Count == 0 &&
                        Validation.GetErrors(txtTelefono).Count == 0 && 
                        Validation.GetErrors(txtContrasenna).Count == 0;
                }

                // The local name is checked in both modes.
                esValido = esValido && Validation.GetErrors(txtNombreLocal).Count == 0;

                if (esValido)
                {
                    if (local.EmiteFacturaElectronica.Value)
                    {
                        // The identification is stored without hyphens; for example, "1-2345-6789"
                        // becomes "123456789".
                        EmisorFacturaElectronica.Identificacion = txtIdentificacion.Text.Replace("-", "");

                        // Valida las credenciales del ATV
                        if (Utilidades.HayConeccionInternet())
                        {
                            BelbeFen.PuntoVenta.LogicaNegocio.TokenHacienda tokenHacienda = new BelbeFen.PuntoVenta.LogicaNegocio.TokenHacienda();
                            // The user and password are trimmed before the token request; an empty
                            // access token is treated as rejected credentials.
                            tokenHacienda.GetTokenHacienda(emisorFacturaElectronica.UsuarioATV.Trim(), emisorFacturaElectronica.Contrasenna.Trim());
                            string accessToken = tokenHacienda.accessToken;
                            if (string.IsNullOrEmpty(accessToken))
                            {
                                MessageBox.Show("Datos ATV incorrectos, favor verificar el usuario y contraseña del ATV.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return false;
                            }
                        }
                    }
                    // A fresh read from the store decides between insert and update; a new record
                    // gets id 1 and an empty TipoFacturacion before insertion.
                    Local lo = localLogicaNegocio.Obtener(new Local() { IdLocal = 1 });
                    if (lo == null)
                    {
                        local.IdLocal = 1;
                        local.TipoFacturacion = string.Empty;
                        localLogicaNegocio.Insertar(Local);
                    }
                    else
                    {
                        localLogicaNegocio.Modificar(Local);
                    }

                    // When the local does not issue electronic invoices, any stored issuer record
                    // is left as it is.
                    if (Local.EmiteFacturaElectronica.Value)
                    {
                        EmisorFacturaElectronica em = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
                        if (em == null)
                        {
                            EmisorFacturaElectronica.IdEmisorFacturaElectronica = 1;
                            emisorFacturaElectronicaLogicaNegocio.Insertar(EmisorFacturaElectronica);
                        }
                        else
                        {
                            emisorFacturaElectronicaLogicaNegocio.Modificar(EmisorFacturaElectronica);
                        }
                    }
                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // The window closes only after both records have been written.
                    this.window.Close();
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }

            // Returns false when validation fails; the only caller in this class,
            // btnGuardar_Click, ignores the result.
            return esValido;
        }

        private void cbProvincia_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CargarComboCanton();
        }

        private void txtIdentificacion_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtIdentificacion.BorderBrush = System.Windows.Media.Brushes.Gray;
        }

        private void txtTelefono_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtTelefono.BorderBrush = System.Windows.Media.Brushes.Gray;
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            Guardar();
        }

        private void cbCanton_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CargarComboDistrito();
        }

        /// <summary>
        /// Reads the chosen file into memory as the issuer's key bytes and shows its path; nothing
        /// is persisted until Guardar saves the issuer.
        /// </summary>
        private void btnCargarArchivo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialogo = new OpenFileDialog();
                bool? resultado = dialogo.ShowDialog();

                if (resultado == true)
                {
                    lblNombreArchivo.Content = dialogo.FileName;
                    using (FileStream archivo = new FileStream(dialogo.FileName, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader lector = new BinaryReader(archivo))
                        {
                            // The whole file is read in one call, sized by the stream length cast
                            // to int.
                            EmisorFacturaElectronica.LlaveCriptograficaATV = lector.ReadBytes((int)archivo.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void OnNotifyPropertyChanged(string propertyName)
        {
            if ((PropertyChanged != null))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Closes without saving; edits already pushed to the bound objects remain only in memory.
        /// </summary>
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.window.Close();
        }

        /// <summary>
        /// Rebuilds the identification mask from the issuer's TipoIdentificacion: "01" uses nine
        /// digits (0-0000-0000), "02" ten (0-000-000000), "04" ten with no separators, and "03"
        /// eleven or twelve. Any other value keeps the previous mask.
        /// </summary>
        private void cbTipoIdentificacion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (EmisorFacturaElectronica != null)
            {
                // The current identification is saved and cleared while the mask changes, then
                // written back to both the issuer and the text box.
                string identificacion = EmisorFacturaElectronica.Identificacion;
                EmisorFacturaElectronica.Identificacion = string.Empty;
                if (EmisorFacturaElectronica.TipoIdentificacion == "01")
                {
                    txtIdentificacion.Mask = "0-0000-0000";
                }
                else if (EmisorFacturaElectronica.TipoIdentificacion == "02")
                {
                    txtIdentificacion.Mask = "0-000-000000";
                }
                else if (EmisorFacturaElectronica.TipoIdentificacion == "03")
                {
                    // Two list entries share the value "03", so SelectedValue alone cannot tell
                    // them apart. The selected entry's text picks the mask: 11 digits for the
                    // "(11)" entry, 12 for every other "03" entry. The combo's Text still holds the
                    // previous entry while this event runs.
                    string modalidad = (cbTipoIdentificacion.SelectedItem as Utilitaria<string>)?.Descripcion;
                    if (modalidad == "Residencia (DIMEX)(11)")
                    {
                        txtIdentificacion.Mask = "00000000000";
                    }
                    else
                    {
                        txtIdentificacion.Mask = "000000000000";
                    }
                }
                else if (EmisorFacturaElectronica.TipoIdentificacion == "04")
                {
                    txtIdentificacion.Mask = "0000000000";
                }
                EmisorFacturaElectronica.Identificacion = identificacion;
                txtIdentificacion.Text = EmisorFacturaElectronica.Identificacion;
            }
        }

        #endregion "Métodos"
    }
}
