/*
 * A WPF user control that lists money movements and records new ones or edits existing ones, with
 * itself as DataContext so the detail controls bind to the MovimientoDinero property. Edits to
 * bound controls reach ModificoDatos, which sets a dirty flag only while tomarEncuentaCambios is
 * true, so values set by code are not counted as edits. Selecting a grid row first offers to save
 * pending changes, then loads that row and locks or unlocks the detail fields. Guardar pushes the
 * bindings, checks validation and the session user, and passes the record and datosSesion.Accion
 * to the business layer before resetting through Nuevo.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCMantenimientoMovimientoDinero.xaml
    /// </summary>
    public partial class UCMantenimientoMovimientoDinero : UserControl, INotifyPropertyChanged
    {
        #region Propiedades
        /// <summary>
        /// Shared session: it supplies the logged-in user, that user's Caja and the action code
        /// that ModificoDatos and Guardar read.
        /// </summary>
        private DatosSesion datosSesion;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unfiltered list from the last CargarDataGrid; txtFiltrar_KeyUp filters from it and puts
        /// it back when the filter text is empty.
        /// </summary>
        private List<MovimientoDinero> listaMovimientoDineros;

        private MovimientoDinero movimientoDinero;
        /// <summary>
        /// The setter ignores a reference-equal value, so assigning the same object again raises no
        /// PropertyChanged and the bindings are not refreshed.
        /// </summary>
        public MovimientoDinero MovimientoDinero
        {
            get { return movimientoDinero; }
            set
            {
                if (value == movimientoDinero)
                    return;
                movimientoDinero = value;
                OnNotifyPropertyChanged("MovimientoDinero");
            }
        }
        /// <summary>
        /// Dirty flag that row selection checks before switching records; ModificoDatos is the only
        /// method that sets it true.
        /// </summary>
        private bool modificoDatos;
        /// <summary>
        /// Gate for ModificoDatos; it is held false while code changes control values so those
        /// changes are not taken as user edits.
        /// </summary>
        private bool tomarEncuentaCambios;
        #endregion
        #region Constructor
        /// <summary>
        /// Nuevo already loads the grid once, and the load below repeats it with tracking switched
        /// off.
        /// </summary>
        public UCMantenimientoMovimientoDinero(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            Nuevo();
            // Change tracking is off while the grid and the type list load, and on again after.
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarDataGrid();
            CargarTipoMovimientoDinero();
            tomarEncuentaCambios = true;
        }
        #endregion
        #region Metodos
        /// <summary>
        /// Replaces both the cached list and the grid source with a fresh fetch sorted by IdCaja
        /// descending, which also drops any filter result. If the fetch throws, the error goes to
        /// ManejoExcepciones and the previous list stays in place.
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                MovimientoDineroLogicaNegocio movimientoDineroLogicaNegocio = new MovimientoDineroLogicaNegocio();
                listaMovimientoDineros = movimientoDineroLogicaNegocio.ObtenerTodos()
                    .OrderByDescending(x => x.IdCaja).ToList();
                dgMovimientos.ItemsSource = listaMovimientoDineros;
            }
            catch (Exception Ex)
            {
                ManejoExcepciones.ManejoExcepcion(Ex);
            }
        }
        protected void CargarTipoMovimientoDinero()
        {
            // The combo's SelectedValue is the Valor code string and its visible text is
            // Descripcion; "01" and "02" are the only two values offered.
            List<Entidades.Utilitaria<string>> tipoMovimientoDinero = new List<Entidades.Utilitaria<string>>();
            tipoMovimientoDinero.Add(new Entidades.Utilitaria<string>("01", "Entrada"));
            tipoMovimientoDinero.Add(new Entidades.Utilitaria<string>("02", "Salida"));

            cbTipoMovimiento.ItemsSource = tipoMovimientoDinero;
            cbTipoMovimiento.DisplayMemberPath = "Descripcion";
            cbTipoMovimiento.SelectedValuePath = "Valor";
        }
        /// <summary>
        /// Inhabilitar o habilitar la seccion de detalles
        /// </summary>
        /// <param name="valor">Valor para inhabilitat o habilitar</param>
        private void InhabilitarControlesDetalle(bool valor)
        {
            // The argument means "lock": true disables the combo, the date and the save button and
            // makes the text boxes read-only, and false reverses all of them.
            cbTipoMovimiento.IsEnabled = !valor;
            dpFechaApertura.IsEnabled = !valor;
            txtMonto.IsReadOnly = valor;
            txtMotivo.IsReadOnly = valor;
            txtDocumento.IsReadOnly= valor;
            btnGuardar.IsEnabled = !valor;
        }
        protected void ModificoDatos()
        {
            if (tomarEncuentaCambios)
            {
                modificoDatos = true;
                // Only a loaded existing record (Accion "02", set on row selection) turns green; a
                // new record still becomes dirty but keeps its colour.
                if (datosSesion.Accion == "02")
                {
                    CambiarColorControles(Brushes.Green);
                }
            }

        }
        protected void Nuevo()
        {
            try
            {
                txtFiltrar.Text = "";
                // Tracking goes off before the selection is cleared and the new object is
                // assigned, so the change events these raise do not mark the form dirty.
                tomarEncuentaCambios = false;
                dgMovimientos.UnselectAll();
                // Action "01" marks a fresh record; dgCajas_SelectionChanged switches it to "02".
                datosSesion.Accion = "01";
                MovimientoDinero = new MovimientoDinero();
                tomarEncuentaCambios = false;
                // A new movement starts with Estado "02" and the session login, and that login is
                // what Guardar later compares against.
                MovimientoDinero.Estado = "02";
                MovimientoDinero.Login = datosSesion.UsuarioSistema.Login;
                lblUsuario.Content = datosSesion.UsuarioSistema.Login;
                lblCaja.Content = datosSesion.UsuarioSistema.Caja.IdCaja;
                MovimientoDinero.FechaRegistro = DateTime.Now;
                CargarDataGrid();
                InhabilitarControlesDetalle(false);
                CambiarColorControles(Brushes.Black);
                modificoDatos = false;
                tomarEncuentaCambios = true;
            }
            catch (Exception Ex)
            {
                ManejoExcepciones.ManejoExcepcion(Ex);
            }
        }
        private bool Guardar()
        {
            bool guardo = true;
            MovimientoDineroLogicaNegocio movimientoDineroLogicaNegocio = null;
            try
            {
                movimientoDineroLogicaNegocio = new MovimientoDineroLogicaNegocio();

                // Each binding is pushed to its source explicitly, so a value not yet written back
                // (for example in a box that still has focus) reaches MovimientoDinero and is
                // validated before the error checks below.
                System.Windows.Data.BindingExpression be = cbTipoMovimiento.GetBindingExpression(Selector.SelectedValueProperty);
                if (be != null)
                    be.UpdateSource();
                be = dpFechaApertura.GetBindingExpression(DatePicker.SelectedDateProperty);
                if (be != null)
                    be.UpdateSource();
                be = txtMonto.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                    be.UpdateSource();
                be = txtMotivo.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                    be.UpdateSource();

                // Any validation error on these four controls stops the save, and no message box
                // is shown.
                guardo = guardo && Validation.GetErrors(cbTipoMovimiento).Count == 0
                && Validation.GetErrors(dpFechaApertura).Count == 0
                && Validation.GetErrors(txtMotivo).Count == 0
                && Validation.GetErrors(txtMonto).Count == 0;
                if (guardo)
                {
                    // The comparison is case-insensitive, so "Admin" or "ADMIN" is refused as
                    // well.
                    if (datosSesion.UsuarioSistema.Login.ToLower() == "admin")
                    {
                        MessageBox.Show("El usuario admin no puede modificar ni abrir cajas."
                                , "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    // A new record got its Login from the session in Nuevo, so this rejects only
                    // selected records that hold a different user's login.
                    if (MovimientoDinero.Login != datosSesion.UsuarioSistema.Login)
                    {
                        MessageBox.Show("Solo el usuario que abrió la movimientoDinero la puede cerrar."
                                   , "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    // The record is always stamped with the current user's box before saving,
                    // replacing whatever IdCaja a selected record had.
                    movimientoDinero.IdCaja = datosSesion.UsuarioSistema.Caja.IdCaja;
                    movimientoDineroLogicaNegocio.RegistrarMovimientoDinero(MovimientoDinero
                        , datosSesion.Accion);

                    // Nuevo clears the form and reloads the grid itself; its UnselectAll raises
                    // SelectionChanged with no item, which returns early.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                    MessageBox.Show("Los datos se han guardaron correctamente."
                                    , "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception Ex)
            {
                guardo = false;
                ManejoExcepciones.ManejoExcepcion(Ex);
            }
            finally
            {
                movimientoDineroLogicaNegocio = null;
            }
            // Returns false when validation fails, a check rejects the save or the save throws.
            return guardo;
        }
        protected void CambiarColorControles(Brush color)
        {
            lblUsuario.Foreground = color;
            lblCaja.Foreground = color;
            cbTipoMovimiento.Foreground = color;
            txtMonto.Foreground = color;
            txtMotivo.Foreground = color;
            txtDocumento.Foreground = color;
        }
        #endregion
        #region Eventos
        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Keeps records whose IdCaja, as text, begins with the typed text, ignoring case
                // in the current culture; for example "1" keeps boxes 1, 10 and 12.
                if (!string.IsNullOrEmpty(txtFiltrar.Text))
                {
                    var result = listaMovimientoDineros
                        .Where(c => c.IdCaja.ToString().StartsWith(txtFiltrar.Text, true, System.Globalization.CultureInfo.CurrentCulture));
                    // The filtered copy becomes the grid source while listaMovimientoDineros stays
                    // whole, so each key press filters the full list again.
                    dgMovimientos.ItemsSource = result.ToList();
                }
                else
                {
                    dgMovimientos.ItemsSource = listaMovimientoDineros;
                }
            }
            catch (Exception Ex)
            {
                ManejoExcepciones.ManejoExcepcion(Ex);
            }
        }
        private void dgCajas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The clicked row is kept before saving or reloading, which clear the selection.
                // With no row selected (Nuevo, a reload or the filter) the loaded movement and the
                // action stay as they are.
                MovimientoDinero seleccionado = (MovimientoDinero)dgMovimientos.SelectedItem;
                if (seleccionado == null)
                    return;
                // Stays true when nothing is pending or the user discards; a failed or rejected
                // Guardar sets it false, and then the clicked row is not loaded.
                bool cambiar = true;

                if (modificoDatos)
                {
                    if (MessageBox.Show("¿Desea guardar los cambios?"
                     , "Validación de datos", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        cambiar = Guardar();
                    }
                    else
                    {
                        // Discarding replaces the cached list with a fresh fetch, and tracking
                        // stays off until the selected row is loaded below, so the reload cannot
                        // set the dirty flag again.
                        tomarEncuentaCambios = false;
                        modificoDatos = false;
                        CargarDataGrid();
                        modificoDatos = false;
                    }
                }
                if (cambiar)
                {
                    // Tracking is off while the new object is assigned, so the binding updates
                    // that refill the controls do not count as edits.
                    tomarEncuentaCambios = false;
                    MovimientoDinero = seleccionado;
                    modificoDatos = false;
                    tomarEncuentaCambios = true;
                    if (movimientoDinero != null)
                    {
                        lblCaja.Content = movimientoDinero.IdCaja;
                        lblUsuario.Content = movimientoDinero.Login;
                    }

                    CambiarColorControles(Brushes.Black);
                    // From here Guardar sends action "02" for the loaded row, and ModificoDatos
                    // colours edits green.
                    datosSesion.Accion = "02";
                    if (MovimientoDinero != null)
                    {
                        // A record is editable only when Estado is "02" and it belongs to the
                        // session user's box; any other Estado or box locks the details. Example:
                        // the user's Caja is 3 and the row has IdCaja 5 and Estado "02", so the
                        // details are locked.
                        if (MovimientoDinero.Estado == "02")
                        {
                            if (MovimientoDinero.IdCaja ==
                                datosSesion.UsuarioSistema.Caja.IdCaja)
                            {
                                InhabilitarControlesDetalle(false);
                            }
                            else
                            {
                                InhabilitarControlesDetalle(true);
                            }
                        }
                        else
                        {
                            InhabilitarControlesDetalle(true);
                        }
                    }


                }
            }
            catch (Exception Ex)
            {
                ManejoExcepciones.ManejoExcepcion(Ex);
            }
        }
        /// <summary>
        /// The bool result is ignored here; Guardar reports its outcome itself through message
        /// boxes, validation state or ManejoExcepciones.
        /// </summary>
        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            Guardar();
        }
        /// <summary>
        /// Each change handler below only forwards to ModificoDatos, which decides whether the
        /// change counts as an edit.
        /// </summary>
        private void cbTerminal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }
        private void dpFechaApertura_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }
        private void dpFechaCierre_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }
        private void txtMontoApertura_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }
        private void txtMontoCierre_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }
        private void cbEstado_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }
        /// <summary>
        /// The KeyUp handlers move focus on Return: this one to txtMonto, the date picker to
        /// cbTipoMovimiento, then monto to motivo, to documento and to the save button.
        /// </summary>
        private void cbTerminal_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtMonto);
            }
        }
        private void dpFechaApertura_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(cbTipoMovimiento);
            }
        }
        private void txtMontoApertura_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtMotivo);
            }
        }
        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }
        /// <summary>
        /// Raised by the MovimientoDinero setter, so bindings whose DataContext is this control
        /// read the new detail record again.
        /// </summary>
        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void txtMotivo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtDocumento);
            }
        }

        /// <summary>
        /// Last step of the Return chain: focus lands on the save button, and the save itself still
        /// needs a click.
        /// </summary>
        private void txtDocumento_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(btnGuardar);
            }
        }
        #endregion
    }
}
