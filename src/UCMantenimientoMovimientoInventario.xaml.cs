/*
 * Maintains inventory movements on a WPF screen. It shows a grid of saved movements loaded from
 * MovimientoInventarioLogicaNegocio, a bound header (MovimientoInventario), and a list of detail
 * lines built in memory before the whole movement is registered. An item is picked by barcode, by
 * a search dialog or by a creation dialog into the shared item field, and the line-save handler
 * copies it into the bound MovimientoInventarioItem, appends that line and starts a fresh one.
 * Saving validates the header bindings, requires at least one line, sends header and lines with
 * datosSesion.Accion, then resets through Nuevo. Selecting a saved movement switches to mode "02",
 * loads its lines and locks the detail controls until Nuevo unlocks them.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections;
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
    /// Lógica de interacción para UCMantenimientoMovimientoInventario.xaml
    /// </summary>
    public partial class UCMantenimientoMovimientoInventario : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Session shared with the rest of the program. Accion holds the screen mode: "01" for a
        /// new movement, "02" for a saved one picked from the grid. UsuarioSistema.Login is copied
        /// onto the header by Nuevo and by the save.
        /// </summary>
        private DatosSesion datosSesion;
        /// <summary>
        /// Detail lines of the movement on screen. A plain List raises no change events, so each
        /// edit to it is followed by resetting ItemsSource and calling Items.Refresh on the detail
        /// grid.
        /// </summary>
        private List<MovimientoInventarioItem> listaMovimientoInventarioItem;
        /// <summary>
        /// Full result of the last CargarDataGrid. txtFiltrar_KeyUp filters this list in memory
        /// instead of querying again.
        /// </summary>
        private List<MovimientoInventario> listaMovimientoInventario;
        private MovimientoInventario movimientoInventario;
        private MovimientoInventarioItem movimientoInventarioItem;
        /// <summary>
        /// Set by ModificoDatos only while tomarEncuentaCambios is true, and cleared after a
        /// successful save.
        /// </summary>
        private bool modificoDatos;
        private bool tomarEncuentaCambios;
        private ItemLogicaNegocio itemLogicaNegocio;
        /// <summary>
        /// Item picked by barcode, search or creation dialog. GuardarMovimientoInventarioItem reads
        /// it but does not clear it, so the same item can be added to several lines in a row.
        /// </summary>
        private Item item;

        /// <summary>
        /// datosSesion must be assigned before Nuevo runs, since Nuevo writes Accion and reads
        /// UsuarioSistema.Login from it. Nuevo leaves tomarEncuentaCambios true, and the
        /// constructor then sets it back to false, so a freshly built control records no changes.
        /// itemLogicaNegocio is created after Nuevo, which does not use it; barcode lookups do.
        /// </summary>
        public UCMantenimientoMovimientoInventario(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            // Binding to the control itself lets the XAML reach MovimientoInventario and
            // MovimientoInventarioItem, whose setters raise PropertyChanged.
            DataContext = this;
            item = null;
            Nuevo();
            modificoDatos = false;
            tomarEncuentaCambios = false;
            itemLogicaNegocio = new ItemLogicaNegocio();

            CargarComboTermina();
            CargarComboTipoMovimiento();
            CargarComboMotivo();
            CargarComboBodega();
        }

        /// <summary>
        /// Reloads every movement from the business layer and shows the full list, which also drops
        /// any filter typed in txtFiltrar. If the query throws, the exception goes to
        /// ManejoExcepciones and the previous list stays assigned.
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                MovimientoInventarioLogicaNegocio movimientoInventarioLogicaNegocio = new MovimientoInventarioLogicaNegocio();
                listaMovimientoInventario = movimientoInventarioLogicaNegocio.ObtenerTodos();
                dgMovimientoInventario.ItemsSource = listaMovimientoInventario;
            }
            catch (Exception ex)
            {

                ManejoExcepciones.ManejoExcepcion(ex);
            }
        } 

        protected void CargarComboTermina()
        {
        }

        protected void CargarComboBodega()
        {
            try
            {
                BodegaLogicaNegocio bodegaLogicaNegocio = new BodegaLogicaNegocio();
                // Passes a Bodega with Estado = true as the query filter. The combo then exposes
                // IdBodega as its SelectedValue and preselects the first result.
                cbBodega.ItemsSource = bodegaLogicaNegocio.Consultar(new Bodega { Estado = true });
                cbBodega.DisplayMemberPath = "Nombre";
                cbBodega.SelectedValuePath = "IdBodega";
                cbBodega.SelectedIndex = 0;

            }
            catch (Exception ex)
            {

                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarComboTipoMovimiento()
        {
            // Movement types are fixed in code. SelectedValuePath makes the bound value the code,
            // "01" for Entrada and "02" for Salida, not the description. Nothing is preselected.
            List<Entidades.Utilitaria<string>> listaTipoMovimiento = new List<Entidades.Utilitaria<string>>();
            listaTipoMovimiento.Add(new Entidades.Utilitaria<string>("01", "Entrada"));
            listaTipoMovimiento.Add(new Entidades.Utilitaria<string>("02", "Salida"));
            cbTipoMovimiento.ItemsSource = listaTipoMovimiento;
            cbTipoMovimiento.DisplayMemberPath = "Descripcion";
            cbTipoMovimiento.SelectedValuePath = "Valor";
        }

        protected void CargarComboMotivo()
        {
            // Reasons are fixed in code and bound by code, so choosing Traslado yields "03". No
            // entry is preselected.
            List<Entidades.Utilitaria<string>> listaMotivo = new List<Entidades.Utilitaria<string>>();
            listaMotivo.Add(new Entidades.Utilitaria<string>("01", "Ajuste"));
            listaMotivo.Add(new Entidades.Utilitaria<string>("02", "Compra"));
            listaMotivo.Add(new Entidades.Utilitaria<string>("03", "Traslado"));
            listaMotivo.Add(new Entidades.Utilitaria<string>("04", "Devolución"));
            cbMotivo.ItemsSource = listaMotivo;
            cbMotivo.DisplayMemberPath = "Descripcion";
            cbMotivo.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Passing true locks the detail area for viewing a saved movement: combos, date, buttons
        /// and the detail grid are disabled and the text boxes become read-only. Passing false
        /// unlocks it for entry. txtCodigo is not in this set and stays editable either way.
        /// </summary>
        private void InhabilitarControlesDetalle(bool valor)
        {
            cbTipoMovimiento.IsEnabled = !valor;
            cbMotivo.IsEnabled = !valor;
            cbBodega.IsEnabled = !valor;
            txtJustificacion.IsReadOnly = valor;
            txtLote.IsReadOnly = valor;
            txtItemCantidad.IsReadOnly = valor;
            dpFechaVence.IsEnabled = !valor;
            btnGuardarMovimientoItem.IsEnabled = !valor;
            btnAgregarItem.IsEnabled = !valor;
            btnBuscarItem.IsEnabled = !valor;
            btnEliminarItemMovimiento.IsEnabled = !valor;
            dgMovimientoInventarioItem.IsEnabled = !valor;

        }

        /// <summary>
        /// Records an edit only while tomarEncuentaCambios is true, so values set by code during
        /// Nuevo are not counted. In mode "02" it also recolors the controls through
        /// CambiarColorControles.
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
        /// Resets the screen to an empty new movement in mode "01" and reloads the movement grid.
        /// </summary>
        protected void Nuevo()
        {
            try
            {
                txtFiltrar.Text = "";
                tomarEncuentaCambios = false;
                // If a row was selected, clearing the selection runs the selection handler, which
                // sets MovimientoInventario to the null selected item and locks the detail area.
                // That is why the new header is assigned afterwards and
                // InhabilitarControlesDetalle(false) follows later.
                dgMovimientoInventario.UnselectAll();
                datosSesion.Accion = "01";
                 MovimientoInventario = new MovimientoInventario();
                 MovimientoInventarioItem = new MovimientoInventarioItem();
                MovimientoInventarioItem.IdBodega = 1;
                 // A new list object replaces the old one, so a list already handed to a saved
                 // header is not emptied by the Clear further down.
                 listaMovimientoInventarioItem = new List<MovimientoInventarioItem>();
                 tomarEncuentaCambios = false;
                MovimientoInventario.Login = datosSesion.UsuarioSistema.Login;
                 CargarDataGrid();
                InhabilitarControlesDetalle(false);
                CambiarColorControles(Brushes.Black);
                // From here on, edits reported through ModificoDatos count.
                tomarEncuentaCambios = true;
                InhabilitarControlesDetalle(false);
                listaMovimientoInventarioItem.Clear();
                // Detaching ItemsSource before Refresh empties the detail grid even when it is
                // still bound to the list of a previously selected movement.
                dgMovimientoInventarioItem.ItemsSource = null;
                dgMovimientoInventarioItem.Items.Refresh();

            }
            catch (Exception ex)
            {

                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

       /// <summary>
       /// Returns false when a header binding reports a validation error or when no line has been
       /// added. If the business layer throws, ManejoExcepciones handles it and the method returns
       /// valido as it was computed before the call.
       /// </summary>
       private bool GuardarMovimientoInventario()
        {
            bool valido = true;
            MovimientoInventarioLogicaNegocio movimientoInventarioLogicaNegocio = null;
            try
            {
                movimientoInventarioLogicaNegocio = new MovimientoInventarioLogicaNegocio();
                // Pushing each binding to its source runs that binding's validation now, so
                // Validation.GetErrors reflects the current input. The null-conditional call skips
                // a control without a binding.
                cbTipoMovimiento.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                cbMotivo.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                txtJustificacion.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                valido = Validation.GetErrors(cbTipoMovimiento).Count == 0 &&
               Validation.GetErrors(cbMotivo).Count == 0 &&
               Validation.GetErrors(txtJustificacion).Count == 0;
                if (valido)
                {
                    if (listaMovimientoInventarioItem.Count == 0)
                    {
                        MessageBox.Show("Tiene que ingresar al menos un ítem.", "Mensaje de validación",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }

                    MovimientoInventario.FechaRegistro = DateTime.Now;
                    MovimientoInventario.Login = datosSesion.UsuarioSistema.Login;
                    // The header receives the same list object, not a copy. Nuevo then assigns a
                    // new list to the field, so the registered header keeps its lines.
                    MovimientoInventario.listaMovimientoInventarioItems = listaMovimientoInventarioItem;
                    // The current Accion travels with the header: "01" after Nuevo, "02" after
                    // picking a saved movement in the grid.
                    movimientoInventarioLogicaNegocio.RegistrarMovimientoInventario(MovimientoInventario,datosSesion.Accion);
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación",
                  MessageBoxButton.OK, MessageBoxImage.Information);

                } // fin del if principal
        } // fin del try
                catch (Exception ex)
                {

                    ManejoExcepciones.ManejoExcepcion(ex);
                }
                finally
                {
                 movimientoInventarioLogicaNegocio = null;
                }
                return valido;
            } // fin del metodo

        /// <summary>
        /// Validates the warehouse and quantity bindings, then requires a picked item. Each call
        /// appends one line; repeated calls with the same item append duplicate lines, since the
        /// list is not checked.
        /// </summary>
        private bool GuardarMovimientoInventarioItem()
        {
            bool valido = true;

            try
            {
                cbBodega.GetBindingExpression(Selector.SelectedValueProperty)?.UpdateSource();
                txtItemCantidad.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                valido = Validation.GetErrors(cbBodega).Count == 0 &&
                         Validation.GetErrors(txtItemCantidad).Count == 0;
                if(valido)
                {
                    if(item == null)
                    {
                        MessageBox.Show("Tiene que seleccionar un ítem", "Mensaje de validación",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    // The line carries both the key and the full Item object that was picked.
                    MovimientoInventarioItem.IdItem = item.IdItem;
                    MovimientoInventarioItem.Item = item;
                    // The bound instance itself is added. Replacing MovimientoInventarioItem with
                    // a new object below keeps later typing in the form from changing the line
                    // already in the list.
                    listaMovimientoInventarioItem.Add(MovimientoInventarioItem);
                    dgMovimientoInventarioItem.ItemsSource = listaMovimientoInventarioItem;
                    dgMovimientoInventarioItem.Items.Refresh();
                    MovimientoInventarioItem = new MovimientoInventarioItem();
                }
            }
            catch (Exception ex)
            {

                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {

            }
            return valido;
        }

        protected void CambiarColorControles(Brush color)
        {
        }

        private void CargarInformacionCaja()
        {
            try
            {
                FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();
                CuentaPorCobrarLogicaNegocio cuentaPorCobrarLogicaNegocio = new CuentaPorCobrarLogicaNegocio();
                CuentaPorPagarLogicaNegocio cuentaPorPagarLogicaNegocio= new CuentaPorPagarLogicaNegocio();
            }
            catch (Exception ex)
            {

                ManejoExcepciones.ManejoExcepcion(ex);
            }
         }

        #region Eventos
        /// <summary>
        /// Matches the start of the movement id as text, ignoring case in the current culture. For
        /// example, typing 12 keeps ids 12, 120 and 1234 but not 312. An empty box restores the
        /// full list without querying again.
        /// </summary>
        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtFiltrar.Text))
                {
                    IEnumerable<MovimientoInventario> consultaMovimientoInventario =
                        listaMovimientoInventario.Where(c => c.IdMovimientoInventario.ToString().StartsWith(txtFiltrar.Text, true, System.Globalization.CultureInfo.CurrentCulture));
                    dgMovimientoInventario.ItemsSource = consultaMovimientoInventario.ToList();
                }
                else
                {
                    dgMovimientoInventario.ItemsSource = listaMovimientoInventario;
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void dgMovimientoInventario_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MovimientoInventarioItemLogicaNegocio movimientoInventarioItemLogicaNegocio = new MovimientoInventarioItemLogicaNegocio();
                // Picking a saved movement makes it the bound header, shown in mode "02", so a later
                // save does not register it again. Only Nuevo switches back to "01".
                MovimientoInventario = (MovimientoInventario)dgMovimientoInventario.SelectedItem;
                if (MovimientoInventario != null)
                {
                    datosSesion.Accion = "02";
                    // The lines come from the business layer by movement id and replace the
                    // in-memory list, so lines typed but not saved before selecting are dropped.
                    listaMovimientoInventarioItem = movimientoInventarioItemLogicaNegocio. ConsultarConDetalle(new MovimientoInventarioItem { IdMovimientoInventario=MovimientoInventario.IdMovimientoInventario});
                    dgMovimientoInventarioItem.ItemsSource = listaMovimientoInventarioItem;
                }
                else
                {
                    // With no selection, as when Nuevo clears the grid, the lines list is emptied
                    // and the detail grid detached.
                    listaMovimientoInventarioItem.Clear();
                    dgMovimientoInventarioItem.ItemsSource = null;
                }
                dgMovimientoInventarioItem.Items.Refresh();
                // Both branches lock the detail area; Nuevo is what unlocks it.
                InhabilitarControlesDetalle(true);
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// All feedback comes from the message boxes inside GuardarMovimientoInventario.
        /// </summary>
        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            GuardarMovimientoInventario();
        }

       /// <summary>
       /// Line currently bound to the detail inputs. The setter raises PropertyChanged only when a
       /// different value is assigned, so the XAML rebinds to each fresh line.
       /// </summary>
       public MovimientoInventarioItem MovimientoInventarioItem
        {
            get { return movimientoInventarioItem; }
            set
            {
                if (value != movimientoInventarioItem)
                {
                    movimientoInventarioItem = value;
                    OnNotifyPropertyChanged("MovimientoInventarioItem");
                }
            }
        }

        /// <summary>
        /// Header bound to the form. Nuevo replaces it with a new entity, and the grid selection
        /// replaces it with a saved one or null.
        /// </summary>
        public MovimientoInventario MovimientoInventario
        {
            get { return movimientoInventario; }
            set
            {
                if (value != movimientoInventario)
                {
                    movimientoInventario = value;
                    OnNotifyPropertyChanged("MovimientoInventario");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, so raising a change with no bindings attached does
        /// nothing.
        /// </summary>
        private void OnNotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

       

        private void btnGuardarMovimientoItem_Click(object sender, RoutedEventArgs e)
        {
            GuardarMovimientoInventarioItem();
        }

        private void btEliminarItemMovimiento_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the first entry equal to the selected row. With no selection the cast
                // yields null, List.Remove finds nothing and the list is unchanged.
                listaMovimientoInventarioItem.Remove((MovimientoInventarioItem)dgMovimientoInventarioItem.SelectedItem);
                dgMovimientoInventarioItem.ItemsSource = listaMovimientoInventarioItem;
                dgMovimientoInventarioItem.Items.Refresh();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void btnInventarioNuevo_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }

        /// <summary>
        /// Acts only on Enter with a non-empty code, looks up items by barcode and keeps the first
        /// match. When none matches, item becomes null and the code box is cleared, so no line can
        /// be saved until another item is picked.
        /// </summary>
        private void txtCodigo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(txtCodigo.Text))
                {
                    return;
                }
                List<Item> listaItems = itemLogicaNegocio.ConsultarConDetalle(new Item { CodigoBarras= txtCodigo.Text });
                item = listaItems.Count > 0 ? listaItems.First() : null;
                if (item == null)
                {
                    MessageBox.Show("El código indicado no existe. ", "Mensaje de Validación",
                  MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtCodigo.Text = "";
                }
                else
                {
                    lblNombreItem.Content = item.Nombre;
                }
                }
        }

        private void btnAgregarItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Hosts DetalleItem in a borderless modal window that the control receives.
                // ShowDialog blocks until that window closes, and the item it returns then becomes
                // the picked item.
                Window ventana = new Window();

                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

                StackPanel panel = new StackPanel();
                panel.HorizontalAlignment = HorizontalAlignment.Left;
                panel.VerticalAlignment = VerticalAlignment.Top;

                DetalleItem ucDetalleItem = new DetalleItem(datosSesion, ventana);

                panel.Children.Add(ucDetalleItem);

                scrollViewer.Content = panel;

                //Indicacion de la ventana
                ventana.Height = 500;
                ventana.Width = 410;
                ventana.Content = scrollViewer;
                ventana.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ventana.WindowStyle = WindowStyle.None;
                ventana.ShowDialog();
                item = ucDetalleItem.ObtenerItem();
                // A null result still overwrites item, so any earlier pick is dropped and focus
                // moves to the barcode box.
                if (item == null)
                {
                    MessageBox.Show("El ítem No se agrego correctamente, favor volver a intentar. ", "Mensaje de Validación",
              MessageBoxButton.OK, MessageBoxImage.Warning);
                    Keyboard.Focus(txtCodigo);
                    return;
                }
                lblNombreItem.Content = item.Nombre;

            }
            catch (Exception ex)
            {

                ManejoExcepciones.ManejoExcepcion(ex);
            }

        }

        private void btnBuscarItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Window ventana = new Window();

                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

                StackPanel panel = new StackPanel();
                panel.HorizontalAlignment = HorizontalAlignment.Left;
                panel.VerticalAlignment = VerticalAlignment.Top;

                // Same dialog pattern as the creation window, but the search grid is loaded before
                // the dialog opens.
                UCBuscarItem buscarItem = new UCBuscarItem (datosSesion, ventana);
                buscarItem.CargarDataGrid();
                panel.Children.Add(buscarItem);

                scrollViewer.Content = panel;

                //Indicacion de la ventana
                ventana.Height = 480;
                ventana.Width = 600;
                ventana.Content = scrollViewer;
                ventana.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ventana.WindowStyle = WindowStyle.None;
                ventana.ShowDialog();
                item = buscarItem.ObtenerItemSeleccionado();
                // A null result returns without a message and leaves item null, dropping any
                // earlier pick.
                if (item == null)
                {
                        return;
                }
                lblNombreItem.Content = item.Nombre;
            }
            catch (Exception ex)
            {

                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        #endregion
    }
}
