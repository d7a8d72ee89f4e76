/*
 * Lists electronic receipts and lets the user send and check the pending ones. The grid is loaded
 * through ComprobanteElectronicoLogicaNegocio, filtered by the filter box text matched against
 * IdEmitio, and reloaded on every key release there. Selecting a row shows the state and response
 * XML of its first message, and double-clicking opens the receipt's XML in a modal window. The
 * Consultar button sends pending invoices, queries pending receipts and then reloads the grid. The
 * constructor registers the control as the session's current control and loads the grid at once.
 */
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCComprobanteElectronico.xaml
    /// </summary>
    public partial class UCComprobanteElectronico : UserControl
    {
        DatosSesion datosSesion;
        List<ComprobanteElectronico> listaComprobanteElectronico;
        ComprobanteElectronico comprobanteElectronico;

        private bool modificoDatos;
        private bool tomarEncuentaCambios;

        public delegate void DelegateEnviarComprobantes();
        public UCComprobanteElectronico(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            modificoDatos = false;
            tomarEncuentaCambios = false;
            CargarDataGrid();

        }

        protected void CargarDataGrid()
        {
            try
            {
                // An empty box becomes null instead of an empty string, so the constructor's first
                // load and a cleared filter pass the same null value.
                string filtrar = string.IsNullOrEmpty(txtFiltrar.Text) ? null : txtFiltrar.Text;

                ComprobanteElectronicoLogicaNegocio repositorioNegocio = new ComprobanteElectronicoLogicaNegocio();

                this.listaComprobanteElectronico = repositorioNegocio.ConsultarConDetalle(
                         new ComprobanteElectronico
                         {
                             IdEmitio = filtrar
                         });

                dgComprobanteElectronico.ItemsSource = listaComprobanteElectronico;
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Sending runs before the state query, and the grid is reloaded only after both finish;
        /// all of it runs on the UI thread under a wait cursor, so the window does not respond
        /// until they return.
        /// </summary>
        protected void ConsultarComprobantesPendiente()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                utilidadesLogicaNegocios.EnviarFacturasPendientesHacienda();
                utilidadesLogicaNegocios.ConsultarComprobantesPendiente();
                CargarDataGrid();
                Mouse.OverrideCursor = null;

                MessageBox.Show("Los datos se han enviado correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // The cursor is reset here as well, so a failure in sending or querying restores
                // the normal cursor; in that case the grid is not reloaded and no confirmation is
                // shown.
                Mouse.OverrideCursor = null;
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }


        private void Ocultar(IAsyncResult itfAR)
        {
            this.Dispatcher.BeginInvoke(
                new Action(() => { ucLoadingAnimation.Visibility = Visibility.Hidden; }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        #region "eventos grid"

        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            CargarDataGrid();
        }

        private void dgComprobanteElectronico_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The message box is cleared first, so a null selection or a receipt with no
                // messages leaves it empty instead of showing the previous receipt's text.
                txtMensaje.Text = "";
                ComprobanteElectronicoMensajeLogicaNegocio comprobanteMensajeLN = new ComprobanteElectronicoMensajeLogicaNegocio();

                comprobanteElectronico = (ComprobanteElectronico)dgComprobanteElectronico.SelectedItem;

                if (comprobanteElectronico != null)
                {
                    lblClave.Content = comprobanteElectronico.Clave;
                    
                    List<ComprobanteElectronicoMensaje> listaComprobanteMensaje =  comprobanteMensajeLN.ConsultarConDetalle(
                         new ComprobanteElectronicoMensaje
                         {
                             IdComprobanteElectronico = comprobanteElectronico.IdComprobanteElectronico
                         });


                    if (listaComprobanteMensaje.Count > 0)
                    {
                        // Only the first message returned is shown, with its state on one line
                        // followed by the response XML.
                        ComprobanteElectronicoMensaje comprobanteMensaje = listaComprobanteMensaje.First();
                        txtMensaje.Text = comprobanteMensaje.Estado + "\n" + comprobanteMensaje.RespuestaXML;
                    }
                }

            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        #endregion


        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the receipt stored by the selection handler rather than the clicked row
                // itself; nothing opens when no row is selected.
                if (comprobanteElectronico != null)
                {
                    // The XML view sits in a top-left stack panel inside a horizontally scrolling
                    // viewer, in a fixed 555 by 585 window centered on screen; ShowDialog blocks
                    // until it is closed.
                    Window window = new Window();

                    ScrollViewer sv = new ScrollViewer();
                    sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    StackPanel sp = new StackPanel();
                    sp.HorizontalAlignment = HorizontalAlignment.Left;
                    sp.VerticalAlignment = VerticalAlignment.Top;
                    UCMostrarDocumento ucMostrarDocumento = new UCMostrarDocumento();
                    ucMostrarDocumento.SetXml(comprobanteElectronico.XML);
                    sp.Children.Add(ucMostrarDocumento);
                    sv.Content = sp;
                    window.Height = 555;
                    window.Width = 585;
                    window.Content = sv;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.Title = "XML enviado hacienda";
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }


        private void btnConsultar_Click(object sender, RoutedEventArgs e)
        {
            ConsultarComprobantesPendiente();

        }
    }
}
