/*
 * A user control that creates an item inside a host window. The constructor binds the control to
 * itself, starts a blank item and fills three combos with fixed value/description pairs. Pressing
 * Enter moves focus along a fixed chain of fields. Leaving the price-related fields passes the
 * item to ItemLogicaNegocio for recalculation. Guardar pushes pending bindings, counts validation
 * errors, registers the item and closes the window. Cancel closes it with a flag set, so
 * ObtenerItem returns null.
 */
using Comun;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for DetalleItem.xaml
    /// </summary>
    public partial class DetalleItem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared session state. Nuevo writes the action code "01" here, and Guardar passes it to
        /// RegistrarItem.
        /// </summary>
        DatosSesion datosSesion;
        /// <summary>
        /// Backing field for Item. The LostFocus recalculations and ObtenerItem use this object
        /// directly.
        /// </summary>
        PuntoVenta.Entidades.Item item;
        PuntoVenta.LogicaNegocio.ItemLogicaNegocio itemLogicaNegocio;
        System.Windows.Window window;
        /// <summary>
        /// Only Cancel sets this to true, and a successful save resets it to false. ObtenerItem
        /// reads it to decide between null and the item.
        /// </summary>
        bool canceloOperacion;
        public DetalleItem(DatosSesion datosSesion, System.Windows.Window window)
        {
            
            InitializeComponent();
            this.datosSesion = datosSesion;           
            // Bindings with no explicit source resolve against this control, so they reach the
            // Item property and see its change notifications.
            this.DataContext = this;
            itemLogicaNegocio = new PuntoVenta.LogicaNegocio.ItemLogicaNegocio();
            this.window = window;
            Nuevo();
            canceloOperacion = false;
            CargarComboTipoArticulo();
            CargarComboEstado();
            CargarComboUnidaMedida();

        }

        /// <summary>
        /// Each entry pairs a stored value with display text. Because of the display and value
        /// paths, choosing "Kilogramo" puts "kg" into the bound SelectedValue.
        /// </summary>
        protected void CargarComboUnidaMedida()
        {
            List<Entidades.Utilitaria<string>> utilitariaStrings = new List<Entidades.Utilitaria<string>>();
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("Unid", "Unidad"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("kg", "Kilogramo"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("g", "Gramo"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("m", "Metro"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("cm", "Centímetro"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("m²", "m²"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("m³", "m³"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("Gal", "Galón"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("L", "Litro"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("mL", "Mililitro"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("Sp", "Servicio profesional"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("Otros", "Otros"));

            cbUnidadMedia.ItemsSource = utilitariaStrings;
            cbUnidadMedia.DisplayMemberPath = "Descripcion";
            cbUnidadMedia.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// The list order does not follow the codes: "Materia prima" is fourth but carries "02".
        /// The bound value is the code, not the position.
        /// </summary>
        protected void CargarComboTipoArticulo()
        {
            List<Entidades.Utilitaria<string>> utilitariaStrings = new List<Entidades.Utilitaria<string>>();
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("01", "Producto"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("03", "Servicio"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("04", "Gasto"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("02", "Materia prima"));
            utilitariaStrings.Add(new Entidades.Utilitaria<string>("05", "Activo fijo"));

            cbTipoArticulo.ItemsSource = utilitariaStrings;
            cbTipoArticulo.DisplayMemberPath = "Descripcion";
            cbTipoArticulo.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// Binds booleans rather than strings: Activo is true and Inactivo is false. This matches
        /// the true default that Nuevo sets on Item.Estado.
        /// </summary>
        protected void CargarComboEstado()
        {
            List<Entidades.Utilitaria<bool>> utilitarias = new List<Entidades.Utilitaria<bool>>();
            utilitarias.Add(new Entidades.Utilitaria<bool>(true, "Activo"));
            utilitarias.Add(new Entidades.Utilitaria<bool>(false, "Inactivo"));

            cbEstado.ItemsSource = utilitarias;
            cbEstado.DisplayMemberPath = "Descripcion";
            cbEstado.SelectedValuePath = "Valor";
        }

        protected void Nuevo()
        {
            try
            {
                // Assigning through the Item property raises PropertyChanged, so bound fields show
                // the new defaults: not exempt and active. Failures go to ManejoExcepciones rather
                // than escaping the constructor.
                datosSesion.Accion = "01";
                Item = new PuntoVenta.Entidades.Item();
                Item.Exento = false;
                Item.Estado = true;
                Keyboard.Focus(txtNombre);

            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private bool Guardar()
        {

            bool valido = true;
            PuntoVenta.LogicaNegocio.ItemLogicaNegocio guardarItem = null;
            try
            {
                // Calling UpdateSource explicitly pushes text or selections still being edited
                // into Item and runs each binding's validation rules before the errors are
                // counted. A null expression means the control has no binding on that property,
                // and it is skipped.
                System.Windows.Data.BindingExpression be;
                guardarItem = new PuntoVenta.LogicaNegocio.ItemLogicaNegocio();


                be = txtNombre.GetBindingExpression(TextBox.TextProperty);
                if (be != null) be.UpdateSource();
                be = cbTipoArticulo.GetBindingExpression(ComboBox.SelectedValueProperty);
                if (be != null) be.UpdateSource();
                be = cbEstado.GetBindingExpression(ComboBox.SelectedValueProperty);
                if (be != null) be.UpdateSource();
                be = txtCosto.GetBindingExpression(TextBox.TextProperty);
                if (be != null) be.UpdateSource();                                
                
                be = txtPrecioSinImpuesto.GetBindingExpression(TextBox.TextProperty);
                if (be != null) be.UpdateSource();
                be = txtPrecioConImpuesto.GetBindingExpression(TextBox.TextProperty);
                if (be != null) be.UpdateSource();
                be = cbUnidadMedia.GetBindingExpression(ComboBox.SelectedValueProperty);
                if (be != null) be.UpdateSource();


                // Only these seven controls are checked. Any single error leaves valido false, so
                // nothing is saved and the window stays open.
                valido = valido && Validation.GetErrors(cbTipoArticulo).Count == 0 && Validation.GetErrors(txtNombre).Count == 0 
                                             && Validation.GetErrors(txtCosto).Count == 0  && 
                                              Validation.GetErrors(txtPrecioConImpuesto).Count == 0 && 
                                              Validation.GetErrors(txtPrecioSinImpuesto).Count == 0 && 
                                               Validation.GetErrors(cbUnidadMedia).Count == 0
                                             && Validation.GetErrors(cbEstado).Count == 0;


                if (valido)
                {
                    // After a successful registration and confirmation, the cancel flag is cleared
                    // before closing, so the host gets the saved item from ObtenerItem.
                    guardarItem.RegistrarItem(Item, datosSesion.Accion, false, 0);
                    MessageBox.Show("Los datos se han guardaron correctamente.",
                           "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);
                    canceloOperacion = false;
                    this.window.Close();
                }



            }
            catch (Exception ex)
            {
                // Exceptions from binding updates or RegistrarItem are reported through
                // ManejoExcepciones and not rethrown.
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                guardarItem = null;
            }

            return valido;
        }

        /// <summary>
        /// Returns null after Cancel; otherwise returns the current item instance.
        /// </summary>
        public PuntoVenta.Entidades.Item ObtenerItem()
        {
            if (canceloOperacion)
            {
                return null;
            }
            return this.item;
        }

        public PuntoVenta.Entidades.Item Item
        {
            get => item; set
            {
                // The comparison is by reference, so assigning the same instance raises no
                // notification.
                if (value != item)
                {
                    item = value;
                    // CallerMemberName fills in "Item" as the property name.
                    OnNotifyPropertyChanged();
                }
            }
        }

        #region DataBinding
        //INotifyPropertyChanged    

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            Guardar();
        }

        private void txtNombre_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enter moves focus along this chain: name, article type, code, barcode, cost, tax
        /// percentage, utility, unit, maximum quantity, minimum quantity, state, then the save
        /// button.
        /// </summary>
        private void txtNombre_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbTipoArticulo);
            }
        }

        private void txtCodigo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtCodigoBarras);
            }
        }

        private void txtCodigoBarras_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtCosto);
            }
        }

        private void cbTipoArticulo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtCodigo);
            }
        }

        private void cbUnidadMedia_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtCantidadMaxima);
            }
        }

        private void txtCantidadMaxima_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtCantidadMinima);
            }
        }

        private void txtCantidadMinima_KeyUp(object sender, KeyEventArgs e)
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
                Keyboard.Focus(btnGuardar);
            }
        }

        /// <summary>
        /// Leaving the cost or utility field calls CalcularMonton on the same item. Tax percentage
        /// and tax-inclusive price call their own calculations instead.
        /// </summary>
        private void txtCosto_LostFocus(object sender, RoutedEventArgs e)
        {
            itemLogicaNegocio.CalcularMonton(item);
        }

        private void txtPorcentajeImpuesto_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtUtilidad);
            }
        }

        private void txtPorcentajeImpuesto_LostFocus(object sender, RoutedEventArgs e)
        {
            itemLogicaNegocio.CalcularPrecioConImpuesto(item);
        }

        private void txtCosto_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(txtPorcentajeImpuesto);
            }
        }

        private void txtUtilidad_LostFocus(object sender, RoutedEventArgs e)
        {
            itemLogicaNegocio.CalcularMonton(item);
        }

        private void txtUtilidad_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbUnidadMedia);
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before closing, so a host that calls ObtenerItem after the window
            // closes receives null.
            canceloOperacion = true;
            this.window.Close();
        }

        /// <summary>
        /// This field is not in the main Enter chain and jumps to the unit combo, just as utility
        /// does.
        /// </summary>
        private void txtPrecioConImpuesto_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(cbUnidadMedia);
            }
        }

        /// <summary>
        /// Editing the tax-inclusive price triggers CalcularUtilidad, which works in the opposite
        /// direction from the cost and utility handlers.
        /// </summary>
        private void txtPrecioConImpuesto_LostFocus(object sender, RoutedEventArgs e)
        {
            itemLogicaNegocio.CalcularUtilidad(item);
        }
    }
}
