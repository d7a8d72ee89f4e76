using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Respuestas de Hacienda a los comprobantes electrónicos.
    /// </summary>
    public class ComprobanteElectronicoMensajeLogicaNegocio
    {
        /// <summary>
        /// Respuestas que cumplen el filtro (por ejemplo IdComprobanteElectronico), la más reciente
        /// primero (la que muestra la pantalla de comprobantes).
        /// </summary>
        public List<ComprobanteElectronicoMensaje> ConsultarConDetalle(ComprobanteElectronicoMensaje comprobanteElectronicoMensaje)
        {
            return AccesoDatos.Consultar(comprobanteElectronicoMensaje).OrderByDescending(m => m.IdComprobanteElectronicoMensaje).ToList();
        }

        /// <summary>
        /// La respuesta con el IdComprobanteElectronicoMensaje indicado; sin id, o si no existe, null.
        /// </summary>
        public ComprobanteElectronicoMensaje Obtener(ComprobanteElectronicoMensaje comprobanteElectronicoMensaje)
        {
            if (comprobanteElectronicoMensaje.IdComprobanteElectronicoMensaje == null)
                return null;
            return AccesoDatos.Obtener(new ComprobanteElectronicoMensaje { IdComprobanteElectronicoMensaje = comprobanteElectronicoMensaje.IdComprobanteElectronicoMensaje });
        }
    }
}
