using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Entrada ("01") o salida ("02") de dinero de una caja. Solo el Estado "02" se puede editar.
    /// </summary>
    public class MovimientoDinero : EntidadBase
    {
        public int? IdMovimientoDinero { get; set; }
        public int? IdCaja { get; set; }
        public string Login { get; set; }
        public string Estado { get; set; }
        public DateTime? FechaRegistro { get => Obtener<DateTime?>(); set => Asignar(value); }
        public string TipoMovimiento { get => Obtener<string>(); set => Asignar(value); }
        public string Motivo { get => Obtener<string>(); set => Asignar(value); }
        public decimal? Monto { get => Obtener<decimal?>(); set => Asignar(value); }
        public string Documento { get => Obtener<string>(); set => Asignar(value); }
    }
}
