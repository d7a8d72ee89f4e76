/*
 * Maintains the terminal list in a WPF user control. The grid lists every Terminal from
 * TerminalLogicaNegocio, highest IdTerminal first, and selecting a row binds it to the form
 * through the Terminal property. Guardar validates the name and state and registers the terminal
 * under datosSesion.Accion: Nuevo sets "01" with a blank active terminal, a row selection sets
 * "02", and delete passes "03". tomarEncuentaCambios is off around programmatic changes to the
 * bound Terminal so they don't count as edits, and modificoDatos makes a row change ask whether to
 * save first. Pressing Enter moves focus from the name to the state and then to the save button.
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
    /// Lógica de interacción para UCMantenimientoTerminal.xaml
    /// </summary>
    public partial class UCMantenimientoTerminal : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Session state: the control registers itself as the current control here and reads and
        /// writes the action code.
        /// </summary>
        DatosSesion datosSesion;
        /// <summary>
        /// Sorted list from the last load; the name filter always searches this list, not the
        /// grid's current ItemsSource.
        /// </summary>
        List<Terminal> listaTerminal;
        Terminal terminal;
        /// <summary>
        /// Set by ModificoDatos on a user edit; cleared after a save, delete, discard or row load.
        /// </summary>
        bool modificoDatos;
        /// <summary>
        /// Gate for ModificoDatos; while false, control change events do not mark the form as
        /// edited.
        /// </summary>
        bool tomarEncuentaCambios;
        public UCMantenimientoTerminal(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            // The XAML bindings resolve against this control, so they follow the Terminal property
            // and its PropertyChanged.
            this.DataContext = this;
            Nuevo();
            // Nuevo leaves change tracking on, and these lines turn it off while the grid and the
            // status combo load. It is on again once they are loaded.
            modificoDatos = false;
            tomarEncuentaCambios = false;
            // Nuevo has already loaded the grid; this loads it again while tracking is off.
            CargarDataGrid();
            CargarComboEstado();
            tomarEncuentaCambios = true;
        }

        public Terminal Terminal
        {
            get { return terminal; }
            // Reassigning the same instance does nothing; a new instance raises PropertyChanged so
            // the bound controls reload.
            set { if (value == terminal) return; terminal = value; OnNotifyPropertyChanged(); }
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
        /// Cargar el dataGrid
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                TerminalLogicaNegocio negocioTerminal = new TerminalLogicaNegocio();
                // Sorted by IdTerminal descending, so ids 1, 3, 2 appear as 3, 2, 1.
                listaTerminal = (from t in negocioTerminal.ObtenerTodos()
                                 orderby t.IdTerminal descending
                                 select t).ToList();
                dgTerminal.ItemsSource = listaTerminal;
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
            // The combo selects by the boolean Valor and shows Descripcion; Nuevo sets new
            // terminals to true.
            lista.Add(new Entidades.Utilitaria<bool>(true, "Activa"));
            lista.Add(new Entidades.Utilitaria<bool>(false, "Inactiva"));
            cbEstado.ItemsSource = lista;
            cbEstado.DisplayMemberPath = "Descripcion";
            cbEstado.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Modifico los datos en pantalla
        /// </summary>
        protected void ModificoDatos()
        {
            if (tomarEncuentaCambios)
            {
                modificoDatos = true;
                // Green only marks edits to a row loaded from the grid (action "02"); a new
                // terminal keeps black text.
                if (datosSesion.Accion == "02")
                {
                    CambiarColorControles(Brushes.Green);
                }
            }
        }
        /// <summary>
        /// Nueva terminal
        /// </summary>
        protected void Nuevo()
        {
            try
            {
                txtFiltrar.Text = "";
                // Turned off before the selection is cleared and the new Terminal assigned, so the
                // resulting control events are not taken as edits.
                tomarEncuentaCambios = false;
                dgTerminal.UnselectAll();
                // Guardar passes "01" to RegistrarTerminal for a terminal not yet saved.
                datosSesion.Accion = "01";
                Terminal = new Terminal();
                tomarEncuentaCambios = false;
                Terminal.Estado = true;
                CargarDataGrid();
                CambiarColorControles(Brushes.Black);
                // Tracking resumes after the reload and color reset, so user edits from here on
                // count.
                tomarEncuentaCambios = true;
            }
            catch (Exception exe)
            {
                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }
        /// <summary>
        /// Guardar terminal
        /// </summary>
        bool Guardar()
        {
            bool validado = true;
            try
            {
                TerminalLogicaNegocio guardarTerminal = new TerminalLogicaNegocio();
                //Actulizar biding de controles
                BindingExpression bindingExpression = cbEstado.GetBindingExpression(Selector.SelectedValueProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
                bindingExpression = txtNombre.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
                // Only the state combo and the name are validated; any binding error on either
                // blocks the save.
                validado = validado && Validation.GetErrors(cbEstado).Count == 0 && Validation.GetErrors(txtNombre).Count == 0;
                if (validado)
                {
                    // Registered with action "01" after Nuevo or "02" after a row was loaded.
                    guardarTerminal.RegistrarTerminal(Terminal, datosSesion.Accion);
                    // Cleared before Nuevo so the blank form is not treated as unsaved work.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception exe)
            {
                // Any exception makes the result false and goes to ManejoExcepciones.
                validado = false;
                ManejoExcepciones.ManejoExcepcion(exe);
            }
            // The result is false when validation or the save failed. The selection handler then
            // does not load the new row.
            return validado;
        }
        /// <summary>
        ///  Cambiar color de controles
        /// </summary>
        protected void CambiarColorControles(Brush color)
        {
            // Only the number, state and name controls change color; black marks an unchanged
            // form.
            txtNumero.Foreground = color;
            cbEstado.Foreground = color;
            txtNombre.Foreground = color;
        }
        #endregion metodos

        #region eventos



        /// <summary>
        /// The change handlers only report a possible edit to ModificoDatos, which ignores it while
        /// tracking is off.
        /// </summary>
        private void cbEstado_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ModificoDatos();
        }

        private void txtNombre_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModificoDatos();
        }

        /// <summary>
        /// Guardar terminal
        /// </summary>
        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            Guardar();
        }

        /// <summary>
        /// Nueva terminal
        /// </summary>
        private void btnNuevaTerminal_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }

        /// <summary>
        /// Eliminar terminal
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens without a selected row; the record removed is the currently
                // loaded Terminal, passed with action "03".
                if (dgTerminal.SelectedItem != null)
                {
                    if (MessageBox.Show("¿Seguro que desea eliminar la terminal?", "Mensaje de confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }
                    TerminalLogicaNegocio guardarTerminal = new TerminalLogicaNegocio();
                    guardarTerminal.RegistrarTerminal(Terminal, "03");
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
        /// Cambiar filtro de datagrid
        /// </summary>
        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {if (!string.IsNullOrEmpty(txtFiltrar.Text))
                {
                    // Case-insensitive prefix match on Nombre in the current culture, so "ca"
                    // keeps "Caja 1". The result is a new list, so listaTerminal keeps the full
                    // sorted data.
                    var resultado = listaTerminal.Where(c => c.Nombre.ToString().StartsWith(txtFiltrar.Text, true, System.Globalization.CultureInfo.CurrentCulture));
                    dgTerminal.ItemsSource = resultado.ToList();
                }
                else
                {
                    // An empty filter restores the full list from the last load.
                    dgTerminal.ItemsSource = listaTerminal;
                }
            }
            catch (Exception exe)
            {
                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }

        /// <summary>
        /// Selecionar datagrid
        /// </summary>
        private void dgTerminal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The clicked row is kept before saving or reloading, which clear the selection.
                // With no row selected (UnselectAll, a reload or the filter) the loaded Terminal
                // and the action stay as they are.
                Terminal seleccionada = (Terminal)dgTerminal.SelectedItem;
                if (seleccionada == null)
                    return;
                bool guardado = true;
                if (modificoDatos)
                {
                    // On Yes the form is saved first; if validation or the save fails, guardado is
                    // false and the clicked row is not loaded, so the unsaved data stays.
                    if (MessageBox.Show("¿Desea guardar los cambios?", "Validación de datos", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        guardado = Guardar();
                    }
                    else
                    {
                        // On No the grid is reloaded with tracking off, so the edits are dropped
                        // from view and the reload is not counted as an edit.
                        tomarEncuentaCambios = false;
                        modificoDatos = false;
                        CargarDataGrid();
                        modificoDatos = false;
                    }
                }
                if (guardado)
                {
                    // Tracking is off while the selected row is assigned, so the controls
                    // refreshing to its values are not counted as edits.
                    tomarEncuentaCambios = false;
                    Terminal = seleccionada;
                    modificoDatos = false;
                    tomarEncuentaCambios = true;
                    CambiarColorControles(Brushes.Black);
                    // Later saves of this row use action "02", and edits turn the controls green.
                    datosSesion.Accion = "02";
                }
            }
            catch (Exception exe)
            {
                ManejoExcepciones.ManejoExcepcion(exe);
            }
        }


        /// <summary>
        /// Evento para saltar al siguiente control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtNombre_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the name field moves focus to the state combo.
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbEstado);
            }
        }

        /// <summary>
        /// Evento para saltar al siguiente control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbEstado_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the state combo moves focus to the save button, so the form can be filled
            // and saved from the keyboard.
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(btnGuardar);
            }
        }

        #endregion eventos
    }
}
