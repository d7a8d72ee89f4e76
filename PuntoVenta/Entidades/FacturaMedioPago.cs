namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Medio de pago de una factura: "01" efectivo, "02" tarjeta, "03" cheque, "04" transferencia.
    /// </summary>
    public class FacturaMedioPago
    {
        public int? IdFacturaMedioPago { get; set; }
        public int? IdFactura { get; set; }
        public string IdMedioPago { get; set; }
        public decimal? Monto { get; set; }
        public string NumeroCheque { get; set; }
        public string Ultimos4Digitos { get; set; }
        public string Comprobante { get; set; }
    }
}
