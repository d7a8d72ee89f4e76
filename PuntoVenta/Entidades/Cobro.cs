using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Cobro a un cliente sobre sus cuentas por cobrar, con los medios de pago recibidos.
    /// </summary>
    public class Cobro
    {
        public Cobro()
        {
            // La pantalla de cobros agrega los medios de pago sin crear la lista.
            listaCobroMedioPago = new List<CobroMedioPago>();
        }

        public int? IdCobro { get; set; }
        public int? IdCliente { get; set; }
        public int? IdCaja { get; set; }
        public string Login { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public decimal? Monto { get; set; }
        public decimal? Vuelto { get; set; }
        public string Estado { get; set; }

        public Cliente Cliente { get; set; }
        public Caja Caja { get; set; }
        public List<CobroCuentaPorCobrar> listaCobroCuentaPorCobrar { get; set; }
        public List<CobroMedioPago> listaCobroMedioPago { get; set; }
    }
}
