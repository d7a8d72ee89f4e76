/*
 * Fills the inventory grid once, when the control is created, with the detailed stock rows
 * returned for null in all three arguments; a load error is shown in a message box instead.
 */
using System;
using System.Windows.Controls;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.LogicaNegocio;

namespace BelbeFen.Reportes
{
    /// <summary>
    /// Reporte de las existencias de cada articulo por bodega.
    /// </summary>
    public partial class UC_RptInventario : UserControl
    {
        public UC_RptInventario()
        {
            InitializeComponent();
            try
            {
                dgInventario.ItemsSource = new BodegaInventarioLogicaNegocio().ObtenerTodosConDetalle(null, null, null);
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
    }
}
