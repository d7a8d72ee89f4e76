using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de las líneas de factura.
    /// </summary>
    public class FacturaItemLogicaNegocio
    {
        /// <summary>
        /// Calcula los montos de la línea desde la cantidad, el precio sin impuesto y los porcentajes:
        /// bruto = PrecioSinImpuesto x Cantidad; DescuentoMonto = bruto x DescuentoPorcentaje/100;
        /// SubTotal = bruto - DescuentoMonto; TotalImpuestos = SubTotal x ImpuestoPorcentaje/100;
        /// Total = SubTotal + TotalImpuestos. Los valores vacíos cuentan como 0.
        /// </summary>
        public void CalcularMontosItemFactura(FacturaItem facturaItem)
        {
            decimal bruto = (facturaItem.PrecioSinImpuesto ?? 0) * (facturaItem.Cantidad ?? 0);
            facturaItem.DescuentoMonto = bruto * (facturaItem.DescuentoPorcentaje ?? 0) / 100;
            facturaItem.SubTotal = bruto - facturaItem.DescuentoMonto;
            facturaItem.TotalImpuestos = facturaItem.SubTotal * (facturaItem.ImpuestoPorcentaje ?? 0) / 100;
            facturaItem.Total = facturaItem.SubTotal + facturaItem.TotalImpuestos;
        }

        /// <summary>
        /// Calcula los montos de la línea hacia atrás desde el Total, manteniendo la cantidad y los
        /// porcentajes: deduce SubTotal, TotalImpuestos, DescuentoMonto y el PrecioSinImpuesto.
        /// Con cantidad 0 o descuento del 100% no se divide: se calcula desde el precio.
        /// </summary>
        public void CalcularMontosItemFacturaSegunTotal(FacturaItem facturaItem)
        {
            decimal cantidad = facturaItem.Cantidad ?? 0;
            decimal factorDescuento = 1 - (facturaItem.DescuentoPorcentaje ?? 0) / 100;
            if (cantidad == 0 || factorDescuento == 0)
            {
                CalcularMontosItemFactura(facturaItem);
                return;
            }
            decimal total = facturaItem.Total ?? 0;
            facturaItem.SubTotal = total / (1 + (facturaItem.ImpuestoPorcentaje ?? 0) / 100);
            facturaItem.TotalImpuestos = total - facturaItem.SubTotal;
            decimal bruto = facturaItem.SubTotal.Value / factorDescuento;
            facturaItem.DescuentoMonto = bruto - facturaItem.SubTotal;
            facturaItem.PrecioSinImpuesto = bruto / cantidad;
        }

        /// <summary>
        /// Líneas que cumplen el filtro (por ejemplo IdFactura), cada una con su ítem; una línea de
        /// ítem común no tiene ítem.
        /// </summary>
        public List<FacturaItem> ConsultarConDetalle(FacturaItem facturaItem)
        {
            List<FacturaItem> lista = AccesoDatos.Consultar(facturaItem);
            foreach (FacturaItem linea in lista)
                linea.Item = linea.IdItem == null ? null : AccesoDatos.Obtener(new Item { IdItem = linea.IdItem });
            return lista;
        }
    }
}
