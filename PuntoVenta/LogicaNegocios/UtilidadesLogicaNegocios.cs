using System;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;

namespace LogicaNegocios
{
    /// <summary>
    /// Utilidades de la logica de negocios: actualizacion de campos, correo y envio a Hacienda.
    /// </summary>
    public class UtilidadesLogicaNegocios
    {
        /// <summary>
        /// Ejecuta "UPDATE tabla SET asignacion WHERE condicion" con los textos tal como vienen.
        /// </summary>
        public void ActualizarCampo(string tabla, string asignacion, string condicion)
        {
            AccesoDatos.Ejecutar("UPDATE " + tabla + " SET " + asignacion + " WHERE " + condicion);
        }

        /// <summary>
        /// Envia por correo al cliente el comprobante aceptado y la respuesta de Hacienda.
        /// </summary>
        public bool EnviarCorreo(ComprobanteElectronico comprobanteElectronico, ComprobanteElectronicoMensaje comprobanteElectronicoMensaje)
        {
            throw new NotImplementedException("Issue 8: envio del comprobante por correo.");
        }

        /// <summary>
        /// Envia a Hacienda los comprobantes pendientes.
        /// </summary>
        public void EnviarFacturasPendientesHacienda()
        {
            throw new NotImplementedException("Issue 8: envio de comprobantes pendientes a Hacienda.");
        }

        /// <summary>
        /// Consulta en Hacienda el estado de los comprobantes pendientes.
        /// </summary>
        public void ConsultarComprobantesPendiente()
        {
            throw new NotImplementedException("Issue 8: consulta del estado de los comprobantes en Hacienda.");
        }
    }
}
