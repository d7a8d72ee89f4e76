namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Línea de una factura. Una línea de ítem común no tiene IdItem. La pantalla la recalcula en
    /// el mismo objeto, por eso avisa los cambios de las columnas que muestra.
    /// </summary>
    public class FacturaItem : EntidadBase
    {
        public int? IdFacturaItem { get; set; }
        public int? IdFactura { get; set; }
        public int? IdItem { get; set; }
        public int? NumeroLinea { get; set; }
        public string Comentario { get; set; }
        public decimal? Cantidad { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? PrecioSinImpuesto { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? PrecioConImpuesto { get; set; }
        public decimal? DescuentoPorcentaje { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? TotalImpuestos { get; set; }
        public decimal? Total { get => Obtener<decimal?>(); set => Asignar(value); }

        public Item Item { get; set; }
    }
}
