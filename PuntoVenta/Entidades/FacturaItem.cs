namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Línea de una factura. Una línea de ítem común no tiene IdItem.
    /// </summary>
    public class FacturaItem
    {
        public int? IdFacturaItem { get; set; }
        public int? IdFactura { get; set; }
        public int? IdItem { get; set; }
        public int? NumeroLinea { get; set; }
        public string Comentario { get; set; }
        public decimal? Cantidad { get; set; }
        public decimal? PrecioSinImpuesto { get; set; }
        public decimal? PrecioConImpuesto { get; set; }
        public decimal? DescuentoPorcentaje { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? TotalImpuestos { get; set; }
        public decimal? Total { get; set; }

        public Item Item { get; set; }
    }
}
