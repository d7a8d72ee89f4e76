/*
 * Maintains sale items. A grid lists them, and picking a row loads it into the bound Item
 * property. RegistrarItem saves or deletes it with the session action code: "01" after Nuevo, "02"
 * after a row pick and "03" for delete. tomarEncuentaCambios decides whether field events count as
 * edits, and modificoDatos records that they did, so a later row pick first asks to save. Each
 * programmatic load switches tracking off, lets the bindings refresh, then arms it again. After a
 * save or delete, Nuevo resets the form to a blank item and reloads the grid.
 */
#region Using Directives

using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.Clases;
using System.Windows.Controls.Ribbon;

#endregion
namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCMantenimientoItem.xaml
    /// </summary>
    public partial class UCMantenimientoItem : UserControl, INotifyPropertyChanged
    {
        #region Variables globales
        /// <summary>
        /// Session object shared with the host. This control registers itself as ControlAcual, and
        /// Accion holds the code that Guardar passes to RegistrarItem and that ModificoDatos
        /// checks.
        /// </summary>
        private DatosSesion datosSesion;
        /// <summary>
        /// Result of the latest load or filter query, used as the grid's source; each query
        /// replaces it and with it the rows the grid shows.
        /// </summary>
        private List<Item> listaItems;
        private Item item;
        /// <summary>
        /// Set by ModificoDatos when a tracked edit happens; dgCajas_SelectionChanged reads it to
        /// ask about saving, and save, delete or discard clear it.
        /// </summary>
        private bool modificoDatos;
        /// <summary>
        /// While false, ModificoDatos ignores field events; it is switched off around every
        /// programmatic change of Item so that fields refreshed by bindings are not taken for user
        /// edits.
        /// </summary>
        private bool tomarEncuentaCambios;
        /// <summary>
        /// Kept for the price calculations in the LostFocus handlers and for delete; the load,
        /// filter and save methods create their own instances.
        /// </summary>
        private ItemLogicaNegocio itemLogicaNegocio;
        /// <summary>
        /// Stock from the loaded item's first warehouse record, or null when there is no record or
        /// no item; Guardar sends null as 0.
        /// </summary>
        private decimal? existenciasActuales;
        #endregion

        #region Propiedades de busqueda
        /// <summary>
        /// Source for the form's bindings; assigning a different object raises PropertyChanged so
        /// the bound fields refresh, while assigning the same reference does nothing.
        /// </summary>
        public Item Item
        {
            get { return item; }
            set
            {
                if (value == item)
                    return;
                item = value;
                this.OnNotifyPropertyChanged("Item");
            }
        }

        /// <summary>
        /// Bound stock value with the same equality check before notifying; written by
        /// CargarExistencias and Nuevo, read by Guardar through the backing field.
        /// </summary>
        public decimal? ExistenciasActuales
        {
            get { return existenciasActuales; }
            set
            {
                if (value == existenciasActuales)
                    return;
                existenciasActuales = value;
                this.OnNotifyPropertyChanged("ExistenciasActuales");
            }
        }
        #endregion

        #region Constructor
        public UCMantenimientoItem(DatosSesion datosSesion)
        {
            InitializeComponent();

            // datosSesion is dereferenced right away, so a null session fails in the constructor.
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            // Makes the control its own binding source, so the form binds to Item and
            // ExistenciasActuales and hears their PropertyChanged events.
            this.DataContext = this;

            itemLogicaNegocio = new ItemLogicaNegocio();
            // Nuevo touches dgItems and the text fields, so it can only run after
            // InitializeComponent has created them.
            Nuevo();

            // Nuevo has already armed change tracking; these lines switch it off while the grid and
            // the combos are filled, and it is armed again once they are.
            this.modificoDatos = false;
            this.tomarEncuentaCambios = false;

            CargarDataGrid();
            CargarComboTipoArticulo();
            CargarComboEstado();
            CargarComboUnidaMedida();
            this.tomarEncuentaCambios = true;
        }
        #endregion

        #region eventos del control

        /// <summary>
        /// Enter runs a query with only CodigoBarras set on the filter item and shows its result in
        /// place of the current list; the name filter is not combined with it.
        /// </summary>
        private void txtFiltrar_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    ItemLogicaNegocio logicaNegocio = new ItemLogicaNegocio();
                    listaItems = logicaNegocio.ConsultarConDetalle(new Item { CodigoBarras = txtFiltrar.Text });
                    dgItems.ItemsSource = listaItems;
                }
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        /// <summary>
        /// Reloading the grid, Nuevo or the filter clear the selection; with no row selected the
        /// loaded item and the action stay as they are, and the prompt waits for a picked row.
        /// </summary>
        private void dgCajas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The clicked row is kept before saving or reloading, which clear the selection.
                Item seleccionado = (Item)dgItems.SelectedItem;
                if (seleccionado == null)
                    return;
                // Stays true unless a requested save fails; when Guardar returns false the edited
                // item remains loaded and the picked row is not loaded.
                bool continuar = true;
                //Valido si guardo los datos despues de un cambio
                if (modificoDatos)
                {
                    // Only asked when a tracked edit happened since the last load, save or
                    // discard.
                    MessageBoxResult result = MessageBox.Show("¿Desea guardar los cambios?",
                                                "Validación de datos",
                                                MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                        continuar = Guardar();
                    else
                    {
                        // Answering No drops the edits: with tracking off, the grid is reloaded
                        // from storage, replacing the rows whose object the form had been editing.
                        this.tomarEncuentaCambios = false;
                        this.modificoDatos = false;
                        //Este metodo se ejecuta para recarga los datos del control
                        CargarDataGrid();
                        this.modificoDatos = false;
                    }
                }

                if (continuar)
                {
                    // Tracking is off while Item changes, because the bound fields update during
                    // the assignment and their TextChanged and SelectionChanged handlers would
                    // otherwise call ModificoDatos; the flag is cleared again before tracking is
                    // re-armed.
                    this.tomarEncuentaCambios = false;
                    Item = seleccionado;
                    this.modificoDatos = false;
                    this.tomarEncuentaCambios = true;
                    CambiarColorControles(Brushes.Black);
                    // "02" marks an existing item as loaded: from here ModificoDatos turns the
                    // fields green on the first edit, and Guardar passes "02" to RegistrarItem.
                    this.datosSesion.Accion = "02";
                    CargarExistencias();
                    // Unticking a checked box also fires cbActualizaInventario_Unchecked, which
                    // reloads the stock once more.
                    cbActualizaInventario.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        /// <summary>
        /// Guardar's result is ignored here; when validation fails nothing is saved and no
        /// confirmation appears.
        /// </summary>
        private void btnGuardar_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Guardar();
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Looks up warehouse stock for the loaded item by IdItem and keeps only the first returned
        /// record; for example, records with 5 and 3 units show 5. With no item or no records the
        /// value becomes null.
        /// </summary>
        protected void CargarExistencias()
        {
            try
            {
                if (item != null)
                {
                    BodegaInventarioLogicaNegocio logicaNegocio = new BodegaInventarioLogicaNegocio();
                    List<BodegaInventario> bodegas = logicaNegocio.ConsultarConDetalle(new BodegaInventario { IdItem = item.IdItem });
                    if (bodegas.Count > 0)
                        ExistenciasActuales = bodegas.First().Existencias;
                    else
                        ExistenciasActuales = null;
                }
                else
                    ExistenciasActuales = null;
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Queries with a blank Item as the filter and makes the result both listaItems and the
        /// grid's source.
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                ItemLogicaNegocio logicaNegocio = new ItemLogicaNegocio();
                listaItems = logicaNegocio.ConsultarConDetalle(new Item());
                dgItems.ItemsSource = listaItems;
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Each entry pairs a stored value with its label; DisplayMemberPath shows Descripcion and
        /// SelectedValuePath makes the bound SelectedValue the Valor string, so Item receives codes
        /// such as "kg" or "Unid".
        /// </summary>
        protected void CargarComboUnidaMedida()
        {
            List<Entidades.Utilitaria<string>> lista = new List<Entidades.Utilitaria<string>>();
            lista.Add(new Entidades.Utilitaria<string>("Unid", "Unidad"));
            lista.Add(new Entidades.Utilitaria<string>("kg", "Kilogramo"));
            lista.Add(new Entidades.Utilitaria<string>("g", "Gramo"));
            lista.Add(new Entidades.Utilitaria<string>("m", "Metro"));
            lista.Add(new Entidades.Utilitaria<string>("cm", "Centímetro"));
            lista.Add(new Entidades.Utilitaria<string>("m²", "m²"));
            lista.Add(new Entidades.Utilitaria<string>("m³", "m³"));
            lista.Add(new Entidades.Utilitaria<string>("Gal", "Galón"));
            lista.Add(new Entidades.Utilitaria<string>("L", "Litro"));
            lista.Add(new Entidades.Utilitaria<string>("mL", "Mililitro"));
            lista.Add(new Entidades.Utilitaria<string>("Sp", "Servicio profesional"));
            lista.Add(new Entidades.Utilitaria<string>("min", "Minuto"));
            lista.Add(new Entidades.Utilitaria<string>("h", "Hora"));
            lista.Add(new Entidades.Utilitaria<string>("d", "Día"));
            lista.Add(new Entidades.Utilitaria<string>("Otros", "Otros"));
            cbUnidadMedia.ItemsSource = lista;
            cbUnidadMedia.DisplayMemberPath = "Descripcion";
            cbUnidadMedia.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// The display order differs from the code order ("02" is listed after "04"); the bound
        /// value is the code string, not the position.
        /// </summary>
        protected void CargarComboTipoArticulo()
        {
            List<Entidades.Utilitaria<string>> lista = new List<Entidades.Utilitaria<string>>();
            lista.Add(new Entidades.Utilitaria<string>("01", "Producto"));
            lista.Add(new Entidades.Utilitaria<string>("03", "Servicio"));
            lista.Add(new Entidades.Utilitaria<string>("04", "Gasto"));
            lista.Add(new Entidades.Utilitaria<string>("02", "Materia prima"));
            lista.Add(new Entidades.Utilitaria<string>("05", "Activo fijo"));
            cbTipoArticulo.ItemsSource = lista;
            cbTipoArticulo.DisplayMemberPath = "Descripcion";
            cbTipoArticulo.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Maps the Estado boolean to two labels; Nuevo's default Estado = true shows as Activo.
        /// </summary>
        protected void CargarComboEstado()
        {
            List<Entidades.Utilitaria<Boolean>> lista = new List<Entidades.Utilitaria<Boolean>>();
            lista.Add(new Entidades.Utilitaria<Boolean>(true, "Activo"));
            lista.Add(new Entidades.Utilitaria<Boolean>(false, "Inactivo"));
            cbEstado.ItemsSource = lista;
            cbEstado.DisplayMemberPath = "Descripcion";
            cbEstado.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Central edit hook for the field handlers: with tracking armed it flags unsaved changes,
        /// and only for a loaded existing item ("02") does it turn the fields green, so a new item
        /// ("01") stays black while being typed.
        /// </summary>
        protected void ModificoDatos()
        {
            if (tomarEncuentaCambios)
            {
                modificoDatos = true;
                if (datosSesion.Accion == "02")
                    CambiarColorControles(Brushes.Green);
            }
        }

        /// <summary>
        /// Resets the form to a blank item with Exento false and Estado true, reloads the grid and
        /// focuses txtNombre. It leaves modificoDatos as it is, so callers that have just saved or
        /// deleted clear it first.
        /// </summary>
        protected void Nuevo()
        {
            try
            {
                //Limpia el filtro
                this.txtFiltrar.Text = "";
                this.tomarEncuentaCambios = false;
                //Quita la seleccion del grid
                this.dgItems.UnselectAll();
                datosSesion.Accion = "01";
                Item = new Item();
                this.tomarEncuentaCambios = false;

                Item.Exento = false;
                Item.Estado = true; 
                
                CargarDataGrid();
                CambiarColorControles(Brushes.Black);
                CargarExistencias();
                // Overrides whatever CargarExistencias found for the blank item, so a new item
                // starts with 0 stock instead of null.
                this.ExistenciasActuales = 0;
                cbActualizaInventario.IsChecked = false;
                this.tomarEncuentaCambios = true;
                //Envio el foco al nombre del articulo
                Keyboard.Focus(txtNombre);
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Returns true when the item passed validation and was registered, false on a validation
        /// error or an exception; on success the form is reset by Nuevo and a confirmation is
        /// shown.
        /// </summary>
        private bool Guardar()
        {
            bool valido = true;
            ItemLogicaNegocio logicaNegocio = null;
            try
            {
                logicaNegocio = new ItemLogicaNegocio();
                //Actualizo los campos a enviar
                BindingExpression expression;
                // Pushes each field's pending text or selection into Item before checking errors,
                // since a binding may not have written back yet (a TextBox with the default
                // trigger writes on LostFocus). Only these seven fields are pushed; the rest rely
                // on their own binding updates.
                expression = txtNombre.GetBindingExpression(TextBox.TextProperty);
                if (expression != null) expression.UpdateSource();

                expression = cbTipoArticulo.GetBindingExpression(Selector.SelectedValueProperty);
                if (expression != null) expression.UpdateSource();

                expression = cbEstado.GetBindingExpression(Selector.SelectedValueProperty);
                if (expression != null) expression.UpdateSource();

                expression = txtCosto.GetBindingExpression(TextBox.TextProperty);
                if (expression != null) expression.UpdateSource();

                expression = txtPrecioSinImpuesto.GetBindingExpression(TextBox.TextProperty);
                if (expression != null) expression.UpdateSource();

                expression = txtPrecioConImpuesto.GetBindingExpression(TextBox.TextProperty);
                if (expression != null) expression.UpdateSource();

                expression = cbUnidadMedia.GetBindingExpression(Selector.SelectedValueProperty);
                if (expression != null) expression.UpdateSource();

                //valido que los campos esten correctos 
                valido = valido && Validation.GetErrors(cbTipoArticulo).Count == 0 
                                && Validation.GetErrors(txtNombre).Count == 0 
                                && Validation.GetErrors(txtCosto).Count == 0
                                && Validation.GetErrors(txtPrecioConImpuesto).Count == 0
                                && Validation.GetErrors(txtPrecioSinImpuesto).Count == 0
                                && Validation.GetErrors(cbUnidadMedia).Count == 0 
                                && Validation.GetErrors(cbEstado).Count == 0;

                //Si todo esta bien guarda os datos
                if (valido)
                {
                    // Reached only when none of the seven fields reports a validation error. A
                    // null inventory flag counts as unticked and null stock as 0; for example,
                    // ticked with ExistenciasActuales 12 sends true and 12.
                    logicaNegocio.RegistrarItem(Item, datosSesion.Accion, cbActualizaInventario.IsChecked.HasValue && cbActualizaInventario.IsChecked.Value, existenciasActuales.HasValue ? existenciasActuales.Value : 0);
                    // Cleared before Nuevo, because Nuevo keeps the flag and a leftover true would
                    // make the next row pick ask to save the blank item.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                    MessageBox.Show("Los datos se han guardaron correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                return valido;
            }
            catch (Exception ex)
            {
                // Any exception from the pushes, the validation lookups or RegistrarItem ends here
                // and makes Guardar return false, so dgCajas_SelectionChanged keeps the current
                // item.
                valido = false;
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                logicaNegocio = null;
            }
            return valido;
        }

        /// <summary>
        /// Foreground for the thirteen editable fields: black marks a clean state, green marks
        /// unsaved edits to an existing item.
        /// </summary>
        protected void CambiarColorControles(Brush color)
        {
            txtNombre.Foreground = color;
            cbTipoArticulo.Foreground = color;
            cbEstado.Foreground = color;
            txtCodigo.Foreground = color;
            txtCodigoBarras.Foreground = color;
            txtCosto.Foreground = color;
            txtPrecioSinImpuesto.Foreground = color;
            txtPrecioConImpuesto.Foreground = color;
            txtPorcentajeImpuesto.Foreground = color;
            txtUtilidad.Foreground = color;
            cbUnidadMedia.Foreground = color;
            txtCantidadMaxima.Foreground = color;
            txtCantidadMinima.Foreground = color;
        }

        private void CargarInformacionCaja()
        {
            try
            { 
                FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();
                CuentaPorCobrarLogicaNegocio cuentaPorCobrarLogicaNegocio = new CuentaPorCobrarLogicaNegocio();
                CuentaPorPagarLogicaNegocio cuentaPorPagarLogicaNegocio = new CuentaPorPagarLogicaNegocio();

            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is null while nothing subscribes, so the check skips raising it then.
        /// </summary>
        void OnNotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Eventos del control
        /// <summary>
        /// These handlers only forward to ModificoDatos, which ignores them while tracking is off.
        /// </summary>
        private void cbTerminal_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void dpFechaApertura_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void dpFechaCierre_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }
        #endregion

        /// <summary>
        /// Leaving the cost field recalculates the item's dependent amounts through
        /// ItemLogicaNegocio; Enter in txtCosto moves focus away and so also triggers this.
        /// </summary>
        private void txtCosto_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                itemLogicaNegocio.CalcularPrecioSinImpuesto(item);
                itemLogicaNegocio.CalcularPrecioConImpuesto(item);
                itemLogicaNegocio.CalcularMonton(item);
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Moving focus on Enter also fires txtPorcentajeImpuesto_LostFocus, which recalculates the
        /// prices.
        /// </summary>
        private void txtPorcentajeImpuesto_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    Keyboard.Focus(txtUtilidad);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A tax change recomputes only the price with tax and CalcularMonton; the price without
        /// tax is left as it is.
        /// </summary>
        private void txtPorcentajeImpuesto_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                itemLogicaNegocio.CalcularPrecioConImpuesto(item);
                itemLogicaNegocio.CalcularMonton(item);
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Any key, Enter included, counts as an edit here, not only keys that change the text.
        /// </summary>
        private void txtCosto_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    Keyboard.Focus(txtPorcentajeImpuesto);
                }
                ModificoDatos();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same calculation chain as txtCosto_LostFocus, so changing Utilidad recomputes both
        /// prices.
        /// </summary>
        private void txtUtilidad_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                itemLogicaNegocio.CalcularPrecioSinImpuesto(item);
                itemLogicaNegocio.CalcularPrecioConImpuesto(item);
                itemLogicaNegocio.CalcularMonton(item);
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void txtUtilidad_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    Keyboard.Focus(txtPrecioConImpuesto);
                }
                ModificoDatos();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only CalcularUtilidad runs, so a price typed here updates the item through that one
        /// calculation instead of the price chain used by the cost and Utilidad fields.
        /// </summary>
        private void txtPrecioConImpuesto_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                itemLogicaNegocio.CalcularUtilidad(item);
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void txtPrecioConImpuesto_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    Keyboard.Focus(cbUnidadMedia);
                }
                ModificoDatos();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// TextChanged also fires when a binding writes the field during a load, which is why loads
        /// turn tracking off first.
        /// </summary>
        private void txtCantidadMaxima_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ModificoDatos();
            }
            catch (Exception ex)
            {
            }
        }

        private void txtCantidadMinima_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                 ModificoDatos();
            }
            catch (Exception ex)
            {
            }
        }

        private void cbEstado_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModificoDatos();
        }

        private void txtNombre_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enter moves focus along the form: txtNombre, cbTipoArticulo, txtCodigo, txtCodigoBarras,
        /// txtCosto, txtPorcentajeImpuesto, txtUtilidad, txtPrecioConImpuesto, cbUnidadMedia,
        /// txtCantidadMaxima, txtCantidadMinima, cbEstado, then btnGuardar.
        /// </summary>
        private void txtNombre_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(cbTipoArticulo);
            }
        }

        /// <summary>
        /// A Preview event tunnels, so this runs before the bubbling KeyUp handling of the same
        /// key.
        /// </summary>
        private void txtCodigo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtCodigoBarras);
            }
        }

        private void txtCodigoBarras_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtCosto);
            }
        }

        private void cbTipoArticulo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtCodigo);
            }
        }

        /// <summary>
        /// Deletes by sending the loaded Item with action "03" and no stock update; a row must be
        /// selected, and after confirmation the form is reset as after a save, without a
        /// confirmation message.
        /// </summary>
        private void btnElimiar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(dgItems.SelectedItem != null)
                {
                    if (MessageBox.Show("¿Seguro que desea eliminar el articulo?", "Mensaje de confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        return;

                    itemLogicaNegocio.RegistrarItem(Item, "03", false, 0);
                    // Cleared before Nuevo for the same reason as in Guardar.
                    modificoDatos = false;
                    Nuevo();
                    CargarDataGrid();
                }
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void cbUnidadMedia_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtCantidadMaxima);
            }
        }

        private void txtCantidadMaxima_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtCantidadMinima);
            }
        }

        private void txtCantidadMinima_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(cbEstado);
            }
        }

        private void cbEstado_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(btnGuardar);
            }
        }

        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            Nuevo();
        }

        private void cbActualizaInventario_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Clearing the box reloads stock from the first warehouse record, replacing any value
        /// changed while it was ticked.
        /// </summary>
        private void cbActualizaInventario_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!cbActualizaInventario.IsChecked.HasValue || !cbActualizaInventario.IsChecked.Value)
            {
                CargarExistencias();
            }
        }

        /// <summary>
        /// Every key release empties the barcode filter, and Enter queries by Nombre alone.
        /// </summary>
        private void txtFiltrarPorNombre_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                txtFiltrar.Text = string.Empty;
                if (e.Key == Key.Return)
                {
                    ItemLogicaNegocio logicaNegocio = new ItemLogicaNegocio();
                    listaItems = logicaNegocio.ConsultarConDetalle(new Item { Nombre = txtFiltrarPorNombre.Text });
                    dgItems.ItemsSource = listaItems;
                }
            }
            catch (Exception ex)
            {
                BelbeFen.Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
    }
}
