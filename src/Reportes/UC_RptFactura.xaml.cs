/*
 * Builds the invoice report once, in the constructor: it loads all invoices, sorts them by Numero
 * from highest to lowest for the grid and formats the three sums shown below it; a load error is
 * shown in a message box and leaves the screen partly filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;

namespace BelbeFen.Reportes
{
    /// <summary>
    /// Reporte de facturas con sus totales; las anuladas ("03") no suman.
    /// </summary>
    public partial class UC_RptFactura : UserControl
    {
        public UC_RptFactura()
        {
            InitializeComponent();
            try
            {
                List<Factura> facturas = new FacturaLogicaNegocio().ObtenerTodos().OrderByDescending(x => x.Numero).ToList();
                // The grid still lists the "03" invoices; only this filtered copy feeds the three
                // sums, so with no other invoices the totals read zero.
                List<Factura> vigentes = facturas.Where(x => x.Estado != "03").ToList();
                dgFacturas.ItemsSource = facturas;
                tbTotales.Text = string.Format("Subtotal: {0:N2}   Impuestos: {1:N2}   Total: {2:N2}",
                    vigentes.Sum(x => x.SubTotal), vigentes.Sum(x => x.TotalImpuestos), vigentes.Sum(x => x.Total));
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
    }
}
