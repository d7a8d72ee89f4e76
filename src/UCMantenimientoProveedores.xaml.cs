/*
 * Maintains the provider list in a WPF user control. The grid shows every Proveedor from
 * ProveedorLogicaNegocio, and selecting a row binds it to the form through the Proveedor property.
 * Guardar validates the form and registers it under the action code kept in datosSesion.Accion:
 * Nuevo sets "01" with a blank provider, loading a row sets "02", and delete passes "03". Two
 * flags share the edit state. tomarEncuentaCambios is off around programmatic changes to the bound
 * Proveedor so they don't count as edits, and modificoDatos records a user edit so that moving to
 * another row asks whether to save first.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCMantenimientoProveedores.xaml
    /// </summary>
    public partial class UCMantenimientoProveedores : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Session state: the control registers itself as the current control here and reads and
        /// writes the action code.
        /// </summary>
        DatosSesion datosSesion;
        /// <summary>
        /// Full list from the last CargarDataGrid; the name filter always searches this list, not
        /// the grid's current ItemsSource.
        /// </summary>
        List<Proveedor> listaProveedor;
        Proveedor proveedor;
        /// <summary>
        /// Set by ModificoDatos on a user edit; cleared after a save, delete, discard or row load.
        /// </summary>
        bool modificoDatos;
        /// <summary>
        /// Gate for ModificoDatos; while false, control change events do not mark the form as
        /// edited.
        /// </summary>
        bool tomarEncuentaCambios;
        public UCMantenimientoProveedores(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            // The XAML bindings resolve against this control, so they read the Proveedor property
            // and refresh when it raises PropertyChanged.
            this.DataContext = this;
            Nuevo();
            // Nuevo leaves change tracking on, and these lines turn it off while the combos are
            // filled. It is on again once they are.
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarComboTipoIdentificacion();
            CargarComboEstado();
            tomarEncuentaCambios = true;
        }

        public Proveedor Proveedor
        {
            get { return proveedor; }
            // Reassigning the same instance does nothing; a new instance raises PropertyChanged so
            // the bound controls reload.
            set { if (value == proveedor) return; proveedor = value; OnNotifyPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region metodos

        /// <summary>
        /// Cargar combo de tipo Identificacion
        /// </summary>
        protected void CargarComboTipoIdentificacion()
        {
            // Fixed identification types: the combo selects by Valor ("01" or "04") and shows
            // Descripcion; Nuevo defaults a new provider to "01".
            List<Entidades.Utilitaria<string>> lista = new List<Entidades.Utilitaria<string>>();
            lista.Add(new Entidades.Utilitaria<string>("01", "Nacional"));
            lista.Add(new Entidades.Utilitaria<string>("04", "Jurídica"));
            cbTipoIdentificacion.ItemsSource = lista;
            cbTipoIdentificacion.DisplayMemberPath = "Descripcion";
            cbTipoIdentificacion.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Cargar el dataGrid
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                ProveedorLogicaNegocio negocioProveedor = new ProveedorLogicaNegocio();
                // Each call fetches a fresh list; on failure ManejoExcepciones handles the
                // exception and the grid keeps its previous rows.
                listaProveedor = negocioProveedor.ObtenerTodos();
                dgProveedores.ItemsSource = listaProveedor;
            }
            catch (Exception exe)
            {
                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }

        /// <summary>
        /// Asigan valores al combo de estado
        /// </summary>
        protected void CargarComboEstado()
        {
            List<Entidades.Utilitaria<bool>> lista = new List<Entidades.Utilitaria<bool>>();
            lista.Add(new Entidades.Utilitaria<bool>(true, "Activo"));
            lista.Add(new Entidades.Utilitaria<bool>(false, "Inactivo"));
            cbEstado.ItemsSource = lista;
            cbEstado.DisplayMemberPath = "Descripcion";
            cbEstado.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Modifico los datos en pantalla
        /// </summary>
        protected void ModificoDatos()
        {
            // Events raised while tracking is off, such as during Nuevo or a row load, leave the
            // flag unchanged.
            if (tomarEncuentaCambios)
            {
                modificoDatos = true;
                // Green only marks edits to a row loaded from the grid (action "02"); a new
                // provider keeps black text.
                if (datosSesion.Accion == "02")
                {
                    CambiarColorControles(Brushes.Green);
                }
            }
        }

        /// <summary>
        /// Nuevo proveedor
        /// </summary>
        protected void Nuevo()
        {
            try
            {
                txtFiltrar.Text = "";
                // Turned off before the selection is cleared and the new Proveedor assigned, so
                // the resulting control events are not counted as edits.
                tomarEncuentaCambios = false;
                dgProveedores.UnselectAll();
                // Guardar passes "01" to RegistrarProveedor for a provider not yet saved.
                datosSesion.Accion = "01";
                Proveedor = new Proveedor();
                tomarEncuentaCambios = false;
                Proveedor.Estado = true;
                Proveedor.TipoIdentificacion = "01";
                CargarDataGrid();
                CambiarColorControles(Brushes.Black);
                // Tracking resumes only after the grid reload and color reset, so user edits from
                // here on mark the form as modified.
                tomarEncuentaCambios = true;
            }
            catch (Exception exe)
            {
                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }

        /// <summary>
        /// Guardar proveedor
        /// </summary>
        bool Guardar()
        {
            bool validado = true;
            try
            {
                ProveedorLogicaNegocio guardarProveedor = new ProveedorLogicaNegocio();
                //Actulizar biding de controles
                BindingExpression bindingExpression = cbEstado.GetBindingExpression(Selector.SelectedValueProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
                bindingExpression = txtNombre.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
                // An empty email is neither pushed to the Proveedor nor validated; a non-empty one
                // must pass its binding validation.
                if (!string.IsNullOrEmpty(txtCorreoElectronico.Text))
                {
                    bindingExpression = txtCorreoElectronico.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpression != null)
                        bindingExpression.UpdateSource();
                    validado = Validation.GetErrors(txtCorreoElectronico).Count == 0;
                }
                // A masked field holding only '-' and '_' characters, for example "____-____",
                // strips to an empty string, so it counts as no phone and clears Telefono instead
                // of failing validation.
                if (string.IsNullOrEmpty(txtTelefono.Text.Replace(@"-", "").ToString().Replace("_", "")))
                {
                    proveedor.Telefono = "";
                }
                else if (!txtTelefono.IsMaskCompleted)
                {
                    // The red border stays until txtTelefono_TextChanged_1 resets it to gray on
                    // the next edit.
                    txtTelefono.BorderBrush = Brushes.Red;
                    validado = false;
                }
                if (string.IsNullOrEmpty(txtIdentificacion.Text.Replace(@"-", "").ToString().Replace("_", "")))
                {
                    txtIdentificacion.Text = "";
                }
                // An incomplete identification gets a red border and blocks saving. An empty one
                // never completes its mask, so it blocks saving too.
                if (!txtIdentificacion.IsMaskCompleted)
                {
                    txtIdentificacion.BorderBrush = Brushes.Red;
                }
                // All checks meet here: an earlier email or phone failure, a complete
                // identification mask, and no binding errors on the state combo or the name.
                validado = validado && txtIdentificacion.IsMaskCompleted && Validation.GetErrors(cbEstado).Count == 0 && Validation.GetErrors(txtNombre).Count == 0;
                if (validado)
                {
                    // Dashes are removed before saving, so "1-2345-6789" is stored as "123456789".
                    proveedor.Identificacion = txtIdentificacion.Text.Replace(@"-", "");
                    // The action decides how the record is registered: "01" after Nuevo, "02"
                    // after a row was loaded.
                    guardarProveedor.RegistrarProveedor(Proveedor, datosSesion.Accion);
                    // Cleared before Nuevo so the blank form is not treated as unsaved work.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception exe)
            {
                // Any exception from validation or RegistrarProveedor makes the result false and
                // goes to ManejoExcepciones.
                validado = false;
                ManejoExcepciones.ManejoExcepcion(exe);
            }
            // The result is false when validation or the save failed. The grid selection handler
            // uses it to decide whether to load the newly selected row.
            return validado;
        }

        /// <summary>
        ///  Cambiar color de controles
        /// </summary>
        protected void CambiarColorControles(Brush color)
        {
            // Black marks an unchanged form; ModificoDatos uses green for edits to a loaded row.
            txtIdentificacion.Foreground = color;
            cbTipoIdentificacion.Foreground = color;
            cbEstado.Foreground = color;
            txtNombre.Foreground = color;
            txtTelefono.Foreground = color;
            txtCorreoElectronico.Foreground = color;
            txtObservaciones.Foreground = color;
        }
        #endregion metodos

        #region eventos
        /// <summary>
        /// Cambiar filtro de datagrid
        /// </summary>
        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {if (!string.IsNullOrEmpty(txtFiltrar.Text))
                {
                    // Case-insensitive prefix match on Nombre in the current culture: "ab" keeps
                    // "Abarrotes" but not "Cabañas". The result is a new list, so listaProveedor
                    // stays whole.
                    var resultado = listaProveedor.Where(c => c.Nombre.ToString().StartsWith(txtFiltrar.Text, true, System.Globalization.CultureInfo.CurrentCulture));
                    dgProveedores.ItemsSource = resultado.ToList();
                }
                else
                {
                    dgProveedores.ItemsSource = listaProveedor;
                }
            }
            catch (Exception exe)
            {
                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }

        /// <summary>
        /// Nueva proveedor
        /// </summary>
        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }

        /// <summary>
        /// Guardar proveedor
        /// </summary>
        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            Guardar();
        }

        /// <summary>
        /// Eliminar proveedor
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens without a selected row; the record removed is the currently
                // loaded Proveedor, passed with action "03".
                if (dgProveedores.SelectedItem != null)
                {
                    if (MessageBox.Show("¿Seguro que desea eliminar el proveedor?", "Mensaje de confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }
                    ProveedorLogicaNegocio guardarProveedor = new ProveedorLogicaNegocio();
                    guardarProveedor.RegistrarProveedor(Proveedor, "03");
                    // Cleared before Nuevo so the blank form is not treated as unsaved work.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                }
            }
            catch (Exception exe)
            {

                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }

        /// <summary>
        /// This and the change handlers below only report a possible edit to ModificoDatos, which
        /// ignores it while tracking is off.
        /// </summary>
        private void cbTerminal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void txtNombre_TextChanged(object sender, TextChangedEventArgs e)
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

        private void txtIdentificacion_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
            // Clears the red border Guardar sets on an incomplete identification as soon as the
            // text changes.
            txtIdentificacion.BorderBrush = Brushes.Gray;
        }

        private void txtTelefono_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
            // Clears the red border Guardar sets on an incomplete phone number.
            txtTelefono.BorderBrush = Brushes.Gray;
        }

        private void dgClientes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The clicked row is kept before saving or reloading, which clear the selection.
                // With no row selected (UnselectAll, a reload or the filter) the loaded Proveedor
                // and the action stay as they are.
                Proveedor seleccionado = (Proveedor)dgProveedores.SelectedItem;
                if (seleccionado == null)
                    return;
                bool guardado = true;
                if (modificoDatos)
                {
                    // On Yes the current form is saved first; if validation or the save fails,
                    // guardado is false and the form keeps the unsaved data instead of loading the
                    // clicked row.
                    if (MessageBox.Show("¿Desea guardar los cambios?", "Validación de datos", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        guardado = Guardar();
                    }
                    else
                    {
                        // On No the grid is reloaded from ObtenerTodos with tracking off, so the
                        // edits are dropped from view and the reload is not counted as an edit.
                        tomarEncuentaCambios = false;
                        modificoDatos = false;
                        CargarDataGrid();
                        modificoDatos = false;
                    }
                }
                if (guardado)
                {
                    // Tracking is off while the selected row is assigned, so the bound controls
                    // taking its values do not mark it as edited.
                    tomarEncuentaCambios = false;
                    Proveedor = seleccionado;
                    modificoDatos = false;
                    tomarEncuentaCambios = true;
                    CambiarColorControles(Brushes.Black);
                    // From here Guardar updates this row with action "02", and edits turn the
                    // controls green.
                    datosSesion.Accion = "02";
                }
            }
            catch (Exception exe)
            {
                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }


        #endregion eventos
    }
}
