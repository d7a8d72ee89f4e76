/*
 * A WPF user control that lists accounts receivable in a data grid and narrows them by client
 * name. On construction it registers itself as the session's ControlAcual and runs an initial
 * load. Each key release in txtCliente queries the business layer again, using the typed text as
 * the client-name criterion.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCListaCuentasPorCobrar.xaml
    /// </summary>
    public partial class UCListaCuentasPorCobrar : UserControl
    {
        private DatosSesion datosSesion;
        private List<CuentaPorCobrar> listaCuentaPorCobrar;

        public UCListaCuentasPorCobrar(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            // The control stores itself in the shared session object as ControlAcual, so session
            // code can reach the visible control.
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            ConsultarComprobantesPendiente();
            CargarDataGrid();
        }
        protected void CargarDataGrid()
        {
            try
            {
                // Empty text is sent as null rather than as an empty string.
                String nombreCliente = String.IsNullOrEmpty(txtCliente.Text) ? null : txtCliente.Text;
                CuentaPorCobrar cuentaPorCobrar = new CuentaPorCobrar();
                // If Cliente is null after construction, this line throws and the exception goes
                // to ManejoExcepciones.
                cuentaPorCobrar.Cliente.Nombre = nombreCliente;

                CuentaPorCobrarLogicaNegocio cuentaPorCobrarLogicaNegocio = new CuentaPorCobrarLogicaNegocio();
                listaCuentaPorCobrar = cuentaPorCobrarLogicaNegocio.ConsultarConDetalle(cuentaPorCobrar);

                dgCuentasPorCobrar.ItemsSource = listaCuentaPorCobrar;
            }
            catch (Exception ex)
            {
                //Mensaje de error personalizado y manejo de excepciones
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        protected void ConsultarComprobantesPendiente()
        {
        }

        private void txtCliente_KeyUp(object sender, KeyEventArgs e)
        {
            // Each key release runs a fresh business-layer query, not an in-memory filter.
            CargarDataGrid();
        }
    }
}
