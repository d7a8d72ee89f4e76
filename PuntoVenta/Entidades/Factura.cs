using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Factura de venta. Estado "02" registrada, "03" anulada; ModoPago "01" contado, "02" crédito;
    /// TipoComprobanteElectronico "01" factura, "04" tiquete; EstadoHacienda "01" pendiente,
    /// "02" enviada, "03" rechazada, "04" aceptada.
    /// </summary>
    public class Factura : EntidadBase, IDataErrorInfo
    {
        public Factura()
        {
            // La pantalla de facturación usa la caja, su usuario, el cliente y los medios de pago
            // de una factura recién creada.
            Caja = new Caja { Usuario = new Usuario() };
            Cliente = new Cliente();
            ListadoFacturaItem = new List<FacturaItem>();
            ListadoFacturaMedioPago = new List<FacturaMedioPago>();
        }

        public int? IdFactura { get; set; }
        public int? Numero { get; set; }
        public int? IdCaja { get; set; }
        public int? IdCliente { get; set; }
        public DateTime? FechaRegistro { get => Obtener<DateTime?>(); set => Asignar(value); }
        public string Estado { get; set; }
        public string EstadoHacienda { get; set; }
        public string ModoPago { get => Obtener<string>(); set => Asignar(value); }
        public string TipoComprobanteElectronico { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? DescuentoMonto { get; set; }
        public decimal? TotalImpuestos { get; set; }
        public decimal? Total { get; set; }
        public decimal? Vuelto { get; set; }

        //Indica si al registrar la factura se imprime el tiquete (no es columna)
        public bool imprimirTiquete { get; set; }

        public Caja Caja { get; set; }
        public Cliente Cliente { get; set; }
        public List<FacturaItem> ListadoFacturaItem { get; set; }
        public List<FacturaMedioPago> ListadoFacturaMedioPago { get; set; }

        string IDataErrorInfo.Error => null;
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "FechaRegistro", "ModoPago");
    }
}
