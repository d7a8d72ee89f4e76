using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de los comprobantes electrónicos.
    /// </summary>
    public class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Comprobantes que cumplen el filtro (por ejemplo IdEmitio, el id de la factura que los
        /// originó); un filtro vacío trae todos.
        /// </summary>
        public List<ComprobanteElectronico> ConsultarConDetalle(ComprobanteElectronico comprobanteElectronico)
        {
            return AccesoDatos.Consultar(comprobanteElectronico);
        }

        /// <summary>
        /// Envía a Hacienda el mensaje del receptor ("1" aceptado, "2" aceptado parcial, "3" rechazado)
        /// sobre el comprobante recibido de un proveedor, firmado con el emisor indicado.
        /// </summary>
        public void HaciendaCRI_EnviarComprobanteElectronicoReceptor(DocumentoElectronico comprobante, string mensaje, int idEmisorFacturaElectronica)
        {
            throw new NotImplementedException("Issue 9: confirmación (mensaje receptor) del XML de un proveedor.");
        }
    }
}
