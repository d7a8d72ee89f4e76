using System;
using System.Linq;
using System.Windows.Controls;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;

namespace BelbeFen.UC
{
    /// <summary>
    /// Lista de las cajas; debajo, el detalle para abrir o cerrar una caja.
    /// </summary>
    public partial class UCListaCaja : UserControl
    {
        public UCListaCaja(DatosSesion datosSesion)
        {
            InitializeComponent();
            UCDetalleCaja detalleCaja = new UCDetalleCaja(datosSesion);
            //La lista se recarga despues de abrir o cerrar una caja
            detalleCaja.btnAbrirCaja.Click += (s, e) => CargarDataGrid();
            detalleCaja.btnCerrarCaja.Click += (s, e) => CargarDataGrid();
            ccDetalleCaja.Content = detalleCaja;
            CargarDataGrid();
        }

        /// <summary>
        /// Carga las cajas, de la mas reciente a la mas antigua.
        /// </summary>
        protected void CargarDataGrid()
        {
            try
            {
                dgCajas.ItemsSource = new CajaLogicaNegocio().ConsultarConDetalle(new Caja()).OrderByDescending(x => x.IdCaja).ToList();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
    }
}
