using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Respuesta de Hacienda a un comprobante electrónico: su estado y el XML de la respuesta.
    /// </summary>
    public class ComprobanteElectronicoMensaje
    {
        public int? IdComprobanteElectronicoMensaje { get; set; }
        public int? IdComprobanteElectronico { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string Estado { get; set; }
        public string RespuestaXML { get; set; }
    }
}
