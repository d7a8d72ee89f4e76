namespace Entidades
{
    /// <summary>
    /// Medio de pago que se ingresa en la pantalla de pago: "01" efectivo, "02" tarjeta,
    /// "03" cheque, "04" transferencia.
    /// </summary>
    public class MedioPago
    {
        public string IdMedioPago { get; set; }
        public decimal? Monto { get; set; }
        public string Ultimos4Digitos { get; set; }
        public string NumeroCheque { get; set; }
        public string Comprobante { get; set; }
    }
}
