using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Caja abierta por un usuario en una terminal. Estado "01" abierta, "02" cerrada.
    /// </summary>
    public class Caja
    {
        public int? IdCaja { get; set; }
        public int? IdTerminal { get; set; }
        public string Login { get; set; }
        public string Estado { get; set; }
        public DateTime? FechaApertura { get; set; }
        public DateTime? FechaCierre { get; set; }
        public decimal? MontoApertura { get; set; }
        public string Observaciones { get; set; }

        public Terminal Terminal { get; set; }
        public Usuario Usuario { get; set; }
    }
}
