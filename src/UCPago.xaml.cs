/*
 * Collects how an invoice total is paid before the host window closes. A cash entry,
 * FacturaMedioPagoEfectivo, is bound to its own text box. Card, check and transfer entries are
 * built in FacturaMedioPago, asked for a reference through InputDialog and appended to
 * ListaFacturaMedioPagos. CalcularMontos recomputes the paid total and the change in vuelto after
 * every cash edit, add or removal, and Aplicar closes the window only when vuelto is not negative.
 * After the window closes, the caller reads ObtenerListaFacturaMedioPagos and ImprimeTiquete, and
 * the cancel button makes the list come back empty.
 */
using Comun;
using Entidades;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.LogicaNegocio;
using BelbeFen.Windws;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCPago.xaml
    /// </summary>
    public partial class UCPago : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// totalFactura stays fixed for the life of the control and is shown in the current
        /// culture's currency format. The cash entry starts with code "01" and amount 0, so
        /// CalcularMontos can run before anything is typed.
        /// </summary>
        public UCPago(DatosSesion datosSesion, Window window, decimal totalFactura)
        {
            InitializeComponent();
            this.window = window;
            this.datosSesion = datosSesion;
            this.totalFactura = totalFactura;
            lblTotalFactura.Content = totalFactura.ToString("C");

            this.DataContext = this;
            facturaMedioPagoEfectivo = new MedioPago() { IdMedioPago = "01", Monto = 0m };
            facturaMedioPago = new MedioPago();

            listaFacturaMedioPagos = new List<MedioPago>();

            CargarComboMedioPago();

            // Starts false, so closing through Aplicar reports the payments; btnCancelar sets it
            // to true.
            canceloOperacion = false;

            CalcularMontos();

            CargarCheckImprimeTiquete();
        }

        /// <summary>
        /// Sets the print checkbox from the parameter with IdParametro 8. The value "1" checks it,
        /// any other non-empty value unchecks it, and a missing or empty value leaves the XAML
        /// default.
        /// </summary>
        private void CargarCheckImprimeTiquete()
        {
            try
            {
                ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();

                PuntoVenta.Entidades.Parametro parametro= parametroLogicaNegocio.Obtener(new  PuntoVenta.Entidades.Parametro() {  IdParametro=8});

                if (parametro != null && !string.IsNullOrEmpty(parametro.Valor))
                {
                    if (parametro.Valor == "1")
                    {
                        cbImprimeTiquete.IsChecked = true;
                    }
                    else
                    {
                        cbImprimeTiquete.IsChecked =false;
                    }
                }


                
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Offers only non-cash methods, because cash is entered separately through
        /// FacturaMedioPagoEfectivo; that is why code "01" is absent. The combo selects by Valor
        /// and displays Descripcion.
        /// </summary>
        protected void CargarComboMedioPago()
        {
            List<Utilitaria<string>> lista = new List<Utilitaria<string>>();
            
            lista.Add(new Utilitaria<string>("02", "Tarjeta"));
            lista.Add(new Utilitaria<string>("03", "Cheque"));
            lista.Add(new Utilitaria<string>("04", "Transferencia"));


            cbMedioPago.ItemsSource = lista;
            cbMedioPago.DisplayMemberPath = "Descripcion";
            cbMedioPago.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// IsChecked is nullable, so an indeterminate checkbox counts as not printing.
        /// </summary>
        public bool ImprimeTiquete()
        {
            return cbImprimeTiquete.IsChecked.HasValue && cbImprimeTiquete.IsChecked.Value;
        }

        /// <summary>
        /// Adds the pending FacturaMedioPago to the list after pushing the combo and amount into
        /// their bindings and checking both for validation errors. Each method asks for its own
        /// reference: the last four digits for a card, the check number for a check, and the
        /// voucher number for a transfer. An empty or cancelled answer returns without adding
        /// anything, leaving the entry in place for another try.
        /// </summary>
        protected void AgregarMedioPago()
        {
            bool resultado = true;
            
            try
            {
                #region ActualizarSource
                BindingExpression bindingExpression;
                bindingExpression = cbMedioPago.GetBindingExpression(ComboBox.SelectedValueProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                bindingExpression = txtMonto.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
                #endregion

                #region Validation.GetErrors
                resultado = (Validation.GetErrors(cbMedioPago).Count == 0)
                    && (Validation.GetErrors(txtMonto).Count == 0);

                #endregion

                if (resultado)
                {
                    string mensaje = "";

                    if (FacturaMedioPago.IdMedioPago == "02")
                    {
                        mensaje = "Favor ingresar los últimos 4 digitos de la tarjeta";
                        InputDialog objValor = new InputDialog(mensaje, "");

                        objValor.ShowDialog();

                        FacturaMedioPago.Ultimos4Digitos = objValor.Answer;
                        if (string.IsNullOrEmpty(objValor.Answer))
                        {
                            return;
                        }
                    }
                    else if (FacturaMedioPago.IdMedioPago == "03")
                    {

                        mensaje = "Favor ingresar el número de cheque";
                        InputDialog objValor = new InputDialog(mensaje, "");

                        objValor.ShowDialog();

                        FacturaMedioPago.NumeroCheque = objValor.Answer;

                        if (string.IsNullOrEmpty(objValor.Answer))
                        {
                            return;
                        }
                    }
                    else if (FacturaMedioPago.IdMedioPago == "04")
                    {
                        mensaje = "Favor ingresar el número del comprobante";
                        InputDialog objValor = new InputDialog(mensaje, "");

                        objValor.ShowDialog();

                        FacturaMedioPago.Comprobante= objValor.Answer;

                        if (string.IsNullOrEmpty(objValor.Answer))
                        {
                            return;
                        }
                    }

                    // Adds the current instance and then replaces it, so each list item is a
                    // separate object. Items.Refresh is needed because a List does not notify the
                    // grid of the insertion.
                    ListaFacturaMedioPagos.Add(facturaMedioPago);
                    dgMedioPago.Items.Refresh();

                    FacturaMedioPago = new MedioPago();
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Formats with a copy of the current culture's number format whose CurrencyNegativePattern
        /// is 1, which puts the minus sign before the symbol instead of using the culture's own
        /// negative form. A shortfall therefore shows as a negative amount. For example, a total of
        /// 100 paid with a card for 30 and cash of 50 gives 80 paid and a vuelto of -20.
        /// </summary>
        protected void CalcularMontos()
        {
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;

            System.Globalization.NumberFormatInfo numberFormat = (System.Globalization.NumberFormatInfo) cultureInfo.NumberFormat.Clone();

            numberFormat.CurrencyNegativePattern = 1;

            decimal montoEfectivo= FacturaMedioPagoEfectivo.Monto==null? 0m : FacturaMedioPagoEfectivo.Monto.Value;

            // Sum over the nullable Monto skips null amounts and gives 0 for an empty list, so
            // Value always has a value here.
            decimal totalPagado= ListaFacturaMedioPagos.Sum(x => x.Monto).Value + montoEfectivo;
            lblTotalPagado.Content = totalPagado.ToString("C", numberFormat);
            // Public so it can be read after the window closes; a negative value means the
            // payments fall short.
            vuelto = totalPagado - totalFactura;
            lblVuelto.Content = vuelto.ToString("C", numberFormat);
        }

        /// <summary>
        /// Removes the entry for the selected grid row by reference; the caller recalculates
        /// afterwards.
        /// </summary>
        private void EliminarMedioPago()
        {
            MedioPago facturaMedioPago = (MedioPago)dgMedioPago.SelectedItem;

            if (facturaMedioPago != null)
            {
                ListaFacturaMedioPagos.Remove(facturaMedioPago);
                dgMedioPago.Items.Refresh();
            }
            else
            {
                MessageBox.Show("Tiene que seleccionar un medio de paga para eliminar.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Called by the button and by pressing Enter in the cash box. Zero change is enough, so an
        /// exact payment is accepted.
        /// </summary>
        private void Aplicar()
        {
            if (vuelto < 0)
            {
                MessageBox.Show("Monto insuficiente para pagar la factura.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                canceloOperacion = false;
                window.Close();
            }
        }

        /// <summary>
        /// Appends the cash entry, even when its amount is 0, then empties the whole list if the
        /// user cancelled. Calling it twice adds the cash entry twice.
        /// </summary>
        public List<MedioPago> ObtenerListaFacturaMedioPagos()
        {
            ListaFacturaMedioPagos.Add(FacturaMedioPagoEfectivo);
            if (canceloOperacion)
            {
                ListaFacturaMedioPagos.Clear();
            }

            return ListaFacturaMedioPagos;
        }

        private void btnAplicar_Click(object sender, RoutedEventArgs e)
        {
            Aplicar();
        }

        private List<MedioPago> listaFacturaMedioPagos;
        public List<MedioPago> ListaFacturaMedioPagos
        {
            get { return listaFacturaMedioPagos; }
            set
            {
                if (listaFacturaMedioPagos != value)
                {
                    listaFacturaMedioPagos = value;
                    OnNotifyPropertyChanged("ListaFacturaMedioPagos");
                }
            }
        }

        private MedioPago facturaMedioPagoEfectivo;
        public MedioPago FacturaMedioPagoEfectivo
        {
            get { return facturaMedioPagoEfectivo; }
            set
            {
                if (facturaMedioPagoEfectivo != value)
                {
                    facturaMedioPagoEfectivo = value;
                    OnNotifyPropertyChanged("FacturaMedioPagoEfectivo");
                }
            }
        }

        private MedioPago facturaMedioPago;
        public MedioPago FacturaMedioPago
        {
            get { return facturaMedioPago; }
            set
            {
                if (facturaMedioPago != value)
                {
                    facturaMedioPago = value;
                    OnNotifyPropertyChanged("FacturaMedioPago");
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
        /// Selects the existing text on focus, so typing replaces the amount instead of appending
        /// to it.
        /// </summary>
        private void txtMedioPagoEfectivo_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
                txtMedioPagoEfectivo.SelectAll();
                
                
            }
        }

        /// <summary>
        /// Puts the cursor in the cash box as soon as the control appears.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtMedioPagoEfectivo);
        }

        private void btnAgregarMedioPago_Click(object sender, RoutedEventArgs e)
        {
            AgregarMedioPago();

            CalcularMontos();
        }

        /// <summary>
        /// Marks the operation as cancelled before closing, which makes
        /// ObtenerListaFacturaMedioPagos return an empty list.
        /// </summary>
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            canceloOperacion = true;
            window.Close();         
        }

        private void btnEliminarMedioPago_Click(object sender, RoutedEventArgs e)
        {
            EliminarMedioPago();
            CalcularMontos();
        }

        /// <summary>
        /// Recalculates on each change in the cash box, so the paid total and the change follow the
        /// typing.
        /// </summary>
        private void txtMedioPagoEfectivo_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalcularMontos();
        }

        private void txtMedioPagoEfectivo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Aplicar();
            }
        }
        private DatosSesion datosSesion;
        private bool canceloOperacion;

        private Window window;
        private decimal totalFactura;
        public decimal vuelto;
    }
}
