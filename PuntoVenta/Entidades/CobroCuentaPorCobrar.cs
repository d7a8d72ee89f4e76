namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Línea de un cobro: lo cobrado a una cuenta por cobrar y sus saldos antes y después.
    /// </summary>
    public class CobroCuentaPorCobrar : EntidadBase
    {
        public int? IdCobroCuentaPorCobrar { get; set; }
        public int? IdCobro { get; set; }
        public int? IdCuentaPorCobrar { get; set; }
        public decimal? SaldoInicial { get; set; }
        public decimal? MontoCobrado { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? SaldoFinal { get => Obtener<decimal?>(); set => Asignar(value); }
    }
}
