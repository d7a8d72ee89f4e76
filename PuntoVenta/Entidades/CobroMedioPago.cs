namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Medio de pago de un cobro: "01" efectivo, "02" tarjeta, "03" cheque, "04" transferencia.
    /// </summary>
    public class CobroMedioPago
    {
        public int? IdCobroMedioPago { get; set; }
        public int? IdCobro { get; set; }
        public string IdMedioPago { get; set; }
        public decimal? Monto { get; set; }
        public string NumeroCheque { get; set; }
        public string Ultimos4Digitos { get; set; }
        public string Comprobante { get; set; }
    }
}
