/*
 * Maintains the list of users on a WPF screen. The constructor binds a blank Usuario and fills
 * dgUsuario from UsuarioLogicaNegocio.ObtenerTodos. Selecting a row copies it into the bound
 * Usuario. Guardar or the delete button then send it through RegistrarUsuario, together with an
 * action code kept in datosSesion.Accion. Nuevo sets that code to "01", row selection sets "02",
 * and delete passes "03" directly. Two flags coordinate edits: tomarEncuentaCambios switches off
 * change tracking while the code itself fills controls, and modificoDatos records user edits so
 * that switching rows can offer to save first.
 */
using Comun;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCMantenimientoUsuario.xaml
    /// </summary>
    public partial class UCMantenimientoUsuario : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Registers itself as the session's current control and binds to itself so the XAML can
        /// reach Usuario. Tracking is switched off again for the initial grid load, because Nuevo
        /// turns it back on, and filling controls must not mark the form as edited.
        /// </summary>
        public UCMantenimientoUsuario(DatosSesion datosSesion, Window window)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;

            this.window = window;

            Nuevo();
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarDataGrid();
            tomarEncuentaCambios = true;
        }

        /// <summary>
        /// Replaces the cached listaUsuario that the filter works on and rebinds the grid to it. If
        /// ObtenerTodos throws, the error goes to ManejoExcepciones before the assignment, so the
        /// previous list stays in place.
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                UsuarioLogicaNegocio usuarioLogicaNegocio = new UsuarioLogicaNegocio();

                listaUsuario = usuarioLogicaNegocio.ObtenerTodos();
                dgUsuario.ItemsSource = listaUsuario;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Marks the form dirty only while tracking is on. The fields turn green only when an
        /// existing row is being edited (action "02"), so typing into a new record leaves them
        /// black.
        /// </summary>
        protected void ModificoDatos()
        {
            if (tomarEncuentaCambios)
            {
                modificoDatos = true;
                if (datosSesion.Accion == "02")
                {
                    CambiarColorControles(Brushes.Green);
                }
            }
        }

        /// <summary>
        /// Resets to an empty record: clears the filter, deselects the grid, sets action "01",
        /// binds a new Usuario and unlocks txtLogin. Deselecting raises SelectionChanged, which
        /// returns early on a null selection, so no row is loaded and no save prompt appears.
        /// </summary>
        protected void Nuevo()
        {
            try
            {
                txtFiltrar.Text = "";
                tomarEncuentaCambios = false;
                dgUsuario.UnselectAll();
                datosSesion.Accion = "01";
                Usuario = new BelbeFen.PuntoVenta.Entidades.Usuario();
                txtLogin.IsEnabled = true;

                
                // Tracking stays off while the password box and grid are reset, so these changes
                // made by the code are not counted as user edits.
                tomarEncuentaCambios = false;
                txtPass.Password = "";

                CargarDataGrid();

                CambiarColorControles(Brushes.Black);
                tomarEncuentaCambios = true;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        #region Guardar
        /// <summary>
        /// Saves the bound Usuario and returns whether it succeeded; a false result makes the
        /// selection handler keep the current row. The steps run in a fixed order: push pending
        /// text into the bindings, check both boxes for validation errors, refuse the admin login,
        /// encrypt the password, register with the current action, then reset the form.
        /// </summary>
        private bool Guardar()
        {
            bool resultado = true;
            try
            {
                UsuarioLogicaNegocio usuarioLogicaNegocio = new UsuarioLogicaNegocio();

                #region ActualizarSource
                // Pushes the txtNombre and txtLogin text into Usuario now, so the validation check
                // and the save both see the latest typing even before the boxes lose focus.
                BindingExpression bindingExpression;
                bindingExpression = txtNombre.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                bindingExpression = txtLogin.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                #endregion

                #region Validation.GetErrors

                // Any validation error on either box makes resultado false; nothing is saved and
                // no message is shown here.
                resultado = resultado && (Validation.GetErrors(txtLogin).Count == 0);
                
                resultado = resultado && (Validation.GetErrors(txtNombre).Count == 0);
                #endregion

                if (resultado)
                {
                    // The comparison ignores case, so Admin or ADMIN is also refused. It returns
                    // false before the password is read, and it applies to new and edited records
                    // alike.
                    if (Usuario.Login.ToLower() == "admin")
                    {
                        MessageBox.Show("El usuario admin ya existe, intente con otro login.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    // The password comes from txtPass rather than a binding and is stored
                    // encrypted; the selection handler reverses this with DesEncriptar when a row
                    // is loaded.
                    Usuario.Password = Utilidades.Encriptar(txtPass.Password);
                    usuarioLogicaNegocio.RegistrarUsuario(Usuario, datosSesion.Accion);
                    // Clearing the flag means a later row change will not ask to save this record
                    // again.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();

                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                
            }
            catch (Exception ex)
            {
                // Any exception from validation, encryption or registration is reported and turns
                // into a false return.
                resultado = false;
                ManejoExcepciones.ManejoExcepcion(ex);
            }

            return resultado;
        }
        #endregion

        /// <summary>
        /// Green marks an edited existing record; black marks a clean or new one.
        /// </summary>
        protected void CambiarColorControles(Brush color)
        {
            txtNombre.Foreground = color;
            txtLogin.Foreground = color;
            txtPass.Foreground = color;
        }

        private Usuario usuario;

        /// <summary>
        /// PropertyChanged is raised only when a different reference is assigned, so the form's
        /// bindings refresh whenever a new or selected Usuario is set.
        /// </summary>
        public Usuario Usuario
        {
            get { return usuario; }
            set
            {
                if (usuario != value)
                {
                    usuario = value;
                    OnNotifyPropertyChanged("Usuario");
                }
            }
        }

        #region Eventos
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Each keystroke in the name box goes through ModificoDatos, which ignores it while
        /// tracking is off.
        /// </summary>
        private void txtNombre_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            Guardar();
        }

        private void btnNuevaUsuario_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }

        /// <summary>
        /// Deletes the Usuario loaded from the selected row by calling RegistrarUsuario with action
        /// "03" after a Yes/No prompt; with no row selected nothing happens. Afterwards Nuevo and a
        /// grid reload clear the form.
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            UsuarioLogicaNegocio usuarioLogicaNegocio;
            try
            {
                if (dgUsuario.SelectedItem != null)
                {
                    if (MessageBox.Show("¿Seguro que desea eliminar la usuario?", "Mensaje de confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }
                    
                    usuarioLogicaNegocio = new UsuarioLogicaNegocio();
                    usuarioLogicaNegocio.RegistrarUsuario(Usuario, "03");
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
                usuarioLogicaNegocio = null;
            }
        }

        /// <summary>
        /// Filters the cached list on every key release, keeping rows whose Nombre starts with the
        /// filter text, compared ignoring case under the current culture. For example, the filter
        /// "an" keeps Ana and Andrés but not Juan. An empty filter restores the full list, and the
        /// filter never calls the business layer.
        /// </summary>
        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtFiltrar.Text))
                {
                    IEnumerable<Usuario> resultado = listaUsuario.Where(c => c.Nombre.ToString().StartsWith(txtFiltrar.Text, true, System.Globalization.CultureInfo.CurrentCulture));
                    dgUsuario.ItemsSource = resultado.ToList();
                }
                else
                {
                    dgUsuario.ItemsSource = listaUsuario;
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void dgUsuario_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // La fila escogida se guarda antes de guardar o recargar, que limpian la selección;
                // sin fila escogida el usuario cargado y la acción no cambian.
                Usuario usuarioSeleccionado = (Usuario)dgUsuario.SelectedItem;
                if (usuarioSeleccionado == null)
                    return;
                bool resultado = true;
                // When the current record has unsaved edits, answering Yes tries to save it first,
                // and a failed save stops the switch. Answering No drops the edits by reloading
                // the grid with tracking off.
                if (modificoDatos)
                {
                    if (MessageBox.Show("¿Desea guardar los cambios?", "Validación de datos", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        resultado = Guardar();
                    }
                    else
                    {
                        tomarEncuentaCambios = false;
                        modificoDatos = false;
                        CargarDataGrid();
                        modificoDatos = false;
                    }
                }
                if (!resultado)
                    return;

                // Tracking is off while the selected user fills the bound fields, the decrypted
                // password and the locked login, so loading a row does not count as an edit. The
                // login stays locked until Nuevo runs.
                tomarEncuentaCambios = false;
                Usuario = usuarioSeleccionado;
               
                if (Usuario != null)
                {
                    txtPass.Password = Comun.Utilidades.DesEncriptar(Usuario.Password);
                    txtLogin.IsEnabled = false;
                }
                modificoDatos = false;
                tomarEncuentaCambios = true;
                CambiarColorControles(Brushes.Black);
                // From here on, Guardar sends action "02" with this Usuario.
                datosSesion.Accion = "02";
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Closes the host window that was passed to the constructor.
        /// </summary>
        private void btnCerrar_Click(object sender, RoutedEventArgs e)
        {
            window.Close();
        }

        /// <summary>
        /// Shared with the session: Accion holds the current action code, and ControlAcual points
        /// at this control.
        /// </summary>
        private DatosSesion datosSesion;
        /// <summary>
        /// The last full list from the business layer; the filter reads it but never narrows it.
        /// </summary>
        private List<Usuario> listaUsuario;
        /// <summary>
        /// True after a tracked edit, until a save, a row load or a discarded change clears it;
        /// tomarEncuentaCambios decides whether edits set it.
        /// </summary>
        private bool modificoDatos;
        private bool tomarEncuentaCambios;
        private Window window;


    }
}
