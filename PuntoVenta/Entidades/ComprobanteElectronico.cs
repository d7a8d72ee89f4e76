using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Comprobante electrónico firmado para Hacienda. IdEmitio es el id del documento que lo
    /// originó (la factura); Estado usa los códigos de Factura.EstadoHacienda.
    /// </summary>
    public class ComprobanteElectronico
    {
        public int? IdComprobanteElectronico { get; set; }
        public string IdEmitio { get; set; }
        public string TipoComprobanteElectronico { get; set; }
        public string Clave { get; set; }
        public string NumeroConsecutivo { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string TipoIdentificacionEmisor { get; set; }
        public string IdentificacionEmisor { get; set; }
        public string TipoIdentificacionReceptor { get; set; }
        public string IdentificacionReceptor { get; set; }
        public string XML { get; set; }
        public string Estado { get; set; }
    }
}
