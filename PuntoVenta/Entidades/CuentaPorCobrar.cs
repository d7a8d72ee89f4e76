using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Cuenta por cobrar que abre una factura a crédito; el saldo baja con cada cobro.
    /// </summary>
    public class CuentaPorCobrar
    {
        public CuentaPorCobrar()
        {
            // La lista de cuentas filtra por Cliente.Nombre en un objeto recién creado.
            Cliente = new Cliente();
        }

        public int? IdCuentaPorCobrar { get; set; }
        public int? IdCliente { get; set; }
        public int? IdFactura { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public decimal? Monto { get; set; }
        public decimal? Saldo { get; set; }

        public Cliente Cliente { get; set; }
    }
}
