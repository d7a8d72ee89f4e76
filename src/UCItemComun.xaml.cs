/*
 * Collects a free-text invoice line (description, quantity and price) inside a window supplied by
 * the caller, then closes that window. Aplicar validates the input and copies it into the single
 * FacturaItem created in the constructor, while Cancelar sets the cancel flag. After the window
 * closes, the caller reads the result through ObtenerFacturaItem, which yields null after a
 * cancel. Enter moves focus from description to quantity to price and then applies, and a typing
 * filter limits text to digits with at most one comma.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCItemComun.xaml
    /// </summary>
    public partial class UCItemComun : UserControl, INotifyPropertyChanged
    {
        DatosSesion datosSesion;
        bool canceloOperacion;
        Window window;
        FacturaItem facturaItem;

        public UCItemComun(DatosSesion datosSesion, Window window)
        {
            InitializeComponent();
            this.window = window;
            this.datosSesion = datosSesion;
            canceloOperacion = false;
            facturaItem = new FacturaItem();
        }

        /// <summary>
        /// Meant to be called after the window closes. A cancel yields null; otherwise it returns
        /// the item this control holds.
        /// </summary>
        public FacturaItem ObtenerFacturaItem()
        {
            if (canceloOperacion)
                return null;
            else
                return facturaItem;
        }

        private bool Aplicar()
        {
            bool resultado = true;
            try
            {

                // A blank field stops here with a warning and leaves the window open so the user
                // can correct it.
                if (string.IsNullOrEmpty(this.txtDescripcion.Text) ||
                    string.IsNullOrEmpty(this.txtCantidad.Text) ||
                    string.IsNullOrEmpty(this.txtPrecio.Text))
                {
                    MessageBox.Show("Faltan datos por ingresar", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                decimal cantidad = 0;
                decimal precio = 0;
                // The input filter allows only a comma as the decimal separator, so the parse
                // takes the comma as the decimal point whatever the machine's culture.
                NumberFormatInfo formato = new NumberFormatInfo { NumberDecimalSeparator = "," };
                // With only AllowDecimalPoint set, signs, spaces and group separators are
                // rejected. For example, "3,5" parses to 3.5, while "1.000" fails.
                bool resCantidad = decimal.TryParse(this.txtCantidad.Text, NumberStyles.AllowDecimalPoint, formato, out cantidad);
                bool resPrecio = decimal.TryParse(this.txtPrecio.Text, NumberStyles.AllowDecimalPoint, formato, out precio);

                if (!resCantidad | !resPrecio)
                {
                    MessageBox.Show("Favor revisar el formato de los datos", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                facturaItem.Comentario = txtDescripcion.Text;
                facturaItem.Cantidad = cantidad;
                facturaItem.PrecioSinImpuesto = precio;
                // Both price fields get the same entered price, so no tax is added to this line.
                // The item gets the placeholder code "N/A" and the description as its name.
                facturaItem.PrecioConImpuesto = precio;
                facturaItem.Item = new Item() 
                {
                    Codigo = "N/A",
                    Nombre = txtDescripcion.Text,
                };
                                
                // The cancel flag is cleared before closing, so ObtenerFacturaItem then returns
                // the filled item.
                canceloOperacion = false;
                window.Close();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                
            }

            return resultado;

        }

        private void btnAplicar_Click(object sender, RoutedEventArgs e)
        {
            Aplicar();
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            canceloOperacion = true;
            window.Close();
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The candidate text is the box's current text with the typed characters inserted at
            // the caret. Input is blocked if that result has more than one comma or any other
            // non-digit. For example, "12" plus "," gives "12," and is accepted, but typing ","
            // again gives "12,," and is rejected.
            Regex regex = new Regex(@"^[,][0-9]+$|^[0-9]*[,]{0,1}[0-9]*$");
            e.Handled = !regex.IsMatch((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtDescripcion);
        }

        private void txtDescripcion_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtCantidad);
            }
        }

        private void txtCantidad_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtPrecio);
            }
                
        }

        private void txtPrecio_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Aplicar();
            }
        }
    }
}
