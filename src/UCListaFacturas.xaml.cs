/*
 * A WPF user control that lists invoices, newest number first, and acts on the selected invoice
 * through menu handlers: void, reprint and resend by email. CargarDataGrid loads the full list
 * into listaFactura. The number, client and date filters always rebuild the grid from that cached
 * list, so they never stack on each other's results. The two text filters clear each other, and a
 * date change clears both of them. Voiding needs an open caja for the logged-in user and a
 * confirmation, then reloads from the business layer. Resending needs EstadoHacienda "04" and uses
 * the electronic voucher's latest message.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCListaFacturas.xaml
    /// </summary>
    public partial class UCListaFacturas : UserControl
    {
        private DatosSesion datosSesion;
        /// <summary>
        /// Holds the full list from the last load. The filters read it but never replace it, so
        /// clearing a filter restores every row.
        /// </summary>
        private List<Factura> listaFactura;

        public UCListaFacturas(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            CargarDataGrid();
        }
        protected void CargarDataGrid()
        {
            try
            {
                FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();
                // Sorts by Numero descending, so 105 comes before 104.
                listaFactura = facturaLogicaNegocio.ObtenerTodos().OrderByDescending(x => x.Numero).ToList();
                dgFacturas.ItemsSource = listaFactura;
            }
            catch (Exception ex)
            {
                //Mensaje de error personalizado y manejo de excepciones
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Setting Text in code does not raise KeyUp, so clearing the client box does not
                // run its filter.
                txtCliente.Text = "";

                if (!String.IsNullOrEmpty(txtFiltrar.Text))
                {
                    // The number is matched by prefix and case-insensitively. For example, "12"
                    // matches 12, 120 and 1234, but not 312.
                    IEnumerable<Factura> listaFiltrada = listaFactura.Where(
                            c => c.Numero.ToString().StartsWith(txtFiltrar.Text, true, CultureInfo.CurrentCulture));

                    dgFacturas.ItemsSource = listaFiltrada.ToList();
                }
                else
                {
                    // An empty box shows the cached full list again.
                    dgFacturas.ItemsSource = listaFactura;
                }
            }
            catch (Exception ex)
            {
                //Mensaje de error personalizado y manejo de excepciones
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void dgFacturas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void txtCliente_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                txtFiltrar.Text = "";

                if (!String.IsNullOrEmpty(txtCliente.Text))
                {
                    // Invoices with no client or no client name are skipped instead of throwing.
                    IEnumerable<Factura> listaFiltrada = listaFactura.Where(
                            c => c.Cliente != null && c.Cliente.Nombre != null && c.Cliente.Nombre.StartsWith(txtCliente.Text, true, CultureInfo.CurrentCulture));

                    dgFacturas.ItemsSource = listaFiltrada.ToList();
                }
                else
                {
                    dgFacturas.ItemsSource = listaFactura;
                }
            }
            catch (Exception ex)
            {
                //Mensaje de error personalizado y manejo de excepciones
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void dpFechaFin_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both date pickers share one handler, so either change applies the full range from
            // both pickers.
            dpFechaInicio_SelectedDateChanged(sender, e);
        }

        /// <summary>
        /// Filtra la lista cargada por el rango de fechas (la fecha final incluye todo su día);
        /// limpia los filtros de texto como estos se limpian entre sí.
        /// </summary>
        private void dpFechaInicio_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The two pickers are not cleared here, so the start and end dates combine.
            txtFiltrar.Text = txtCliente.Text = "";
            // The end bound is exclusive on the next day. With an end date of 5 March, a record at
            // 5 March 18:30 passes because it is earlier than 6 March 00:00. If nothing has loaded
            // yet, listaFactura is null and the grid source becomes null.
            dgFacturas.ItemsSource = listaFactura?.Where(c => (dpFechaInicio.SelectedDate == null || c.FechaRegistro >= dpFechaInicio.SelectedDate)
                && (dpFechaFin.SelectedDate == null || c.FechaRegistro < dpFechaFin.SelectedDate.Value.AddDays(1))).ToList();
        }

        private void miAnularFactura_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Factura factura = (Factura)dgFacturas.SelectedItem;

                // Estado "03" is the state this handler treats as already voided. It stops before
                // any caja lookup.
                if (factura.Estado == "03")
                {
                    MessageBox.Show("La factura ya fue anulada.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                CajaLogicaNegocio cajaLogicaNegocio = new CajaLogicaNegocio();
                // The query looks for cajas of the session user's login with Estado "01". The
                // first match is attached to the invoice, and with no match the handler warns and
                // returns.
                List<BelbeFen.PuntoVenta.Entidades.Caja> listaCaja = cajaLogicaNegocio.ConsultarConDetalle(new BelbeFen.PuntoVenta.Entidades.Caja { Login = datosSesion.UsuarioSistema.Login, Estado = "01" });

                if (listaCaja.Count > 0)
                {
                    factura.IdCaja = listaCaja.First().IdCaja;
                    factura.Caja = listaCaja.First();
                }
                else
                {
                    MessageBox.Show("Para facturar primero tiene que abrir una caja.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Confirmation is asked only after the caja check passes, so the user is never
                // asked about a void that would be refused.
                if (MessageBox.Show("¿Seguro que desea anular la factura?", "Mensaje de interrogación", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();

                    // The wait cursor is set only after the dialog closes. The finally block
                    // resets it on every exit path.
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The invoice goes to RegistrarFactura with code "07" and with the caja fields
                    // set above.
                    facturaLogicaNegocio.RegistrarFactura(factura, "07");

                    MessageBox.Show("La factura se ha anulado correctamente.", "Mensaje de confirmación", MessageBoxButton.OK, MessageBoxImage.Information);

                    // Reloading puts the full list in the grid, while the filter boxes and pickers
                    // keep their current values.
                    CargarDataGrid();
                }
            }
            catch (Exception ex)
            {
                //Mensaje de error personalizado y manejo de excepciones
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void miReimprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();
                FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();

                Factura factura = (Factura)dgFacturas.SelectedItem;

                if (factura != null)
                {
                    // Items are fetched by IdFactura and attached to the selected invoice just
                    // before printing. With no selection nothing happens.
                    factura.ListadoFacturaItem = facturaItemLogicaNegocio.ConsultarConDetalle(new FacturaItem { IdFactura = factura.IdFactura });
                    facturaLogicaNegocio.ImprimirFactura(factura, true);
                }
            }
            catch (Exception ex)
            {
                //Mensaje de error personalizado y manejo de excepciones
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void miReenviarCorreo_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // The wait cursor is set before any lookup, and the finally block clears it,
                // including on the early return for a wrong EstadoHacienda.
                Mouse.OverrideCursor = Cursors.Wait;

                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                ComprobanteElectronicoLogicaNegocio comprobanteElectronicoLogicaNegocio = new ComprobanteElectronicoLogicaNegocio();
                ComprobanteElectronicoMensajeLogicaNegocio comprobanteElectronicoMensajeLogicaNegocio = new ComprobanteElectronicoMensajeLogicaNegocio();

                Factura factura = (Factura)dgFacturas.SelectedItem;

                // Only EstadoHacienda "04" continues. The message treats it as accepted by
                // Hacienda.
                if (factura.EstadoHacienda != "04")
                {
                    MessageBox.Show("Para enviar la factura al correo tiene que estar aceptada por hacienda.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                //Se consulta la factura por Id
                BelbeFen.PuntoVenta.Entidades.ComprobanteElectronico comprobanteElectronico = comprobanteElectronicoLogicaNegocio.ConsultarConDetalle(new BelbeFen.PuntoVenta.Entidades.ComprobanteElectronico { IdEmitio = factura.IdFactura + "" }).First();

                // This starts as a new empty message, which is what gets passed to Obtener when
                // the voucher has no stored messages.
                BelbeFen.PuntoVenta.Entidades.ComprobanteElectronicoMensaje comprobanteElectronicoMensaje = new BelbeFen.PuntoVenta.Entidades.ComprobanteElectronicoMensaje();
                List<BelbeFen.PuntoVenta.Entidades.ComprobanteElectronicoMensaje> listaComprobanteElectronicoMensaje = comprobanteElectronicoMensajeLogicaNegocio.ConsultarConDetalle(new BelbeFen.PuntoVenta.Entidades.ComprobanteElectronicoMensaje { IdComprobanteElectronico = comprobanteElectronico.IdComprobanteElectronico });

                // The message with the highest IdComprobanteElectronicoMensaje is taken as the
                // latest.
                if (listaComprobanteElectronicoMensaje.Count > 0)
                {
                    //Se llena el objeto de Mensaje Comprobante con el ultimo de la lista
                    comprobanteElectronicoMensaje = listaComprobanteElectronicoMensaje.OrderByDescending(x => x.IdComprobanteElectronicoMensaje).First();
                }

                //Se llena el objeto enviado con datos del segundo obtenido por consulta.
                comprobanteElectronicoMensaje = comprobanteElectronicoMensajeLogicaNegocio.Obtener(comprobanteElectronicoMensaje);

                // A false result shows a warning. Exceptions from the send go to the catch block
                // instead.
                bool resultado = utilidadesLogicaNegocios.EnviarCorreo(comprobanteElectronico, comprobanteElectronicoMensaje);

                if (resultado)
                {
                    MessageBox.Show("Correo enviado, favor revisar la bandeja de entrada", "Mensaje de información", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // The text asks the user to check the email settings, because the call gives
                    // no reason for the failure.
                    MessageBox.Show("Fallo al enviar le correo, favor asegurarse que los datos del correo sean los correctos.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                //Mensaje de error personalizado y manejo de excepciones
                ManejoExcepciones.ManejoExcepcion(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
