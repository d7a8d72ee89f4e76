using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Comun;

namespace LogicaNegocios
{
    /// <summary>
    /// Utilidades de la logica de negocios: actualizacion de campos, correo y envio a Hacienda.
    /// </summary>
    public class UtilidadesLogicaNegocios
    {
        /// <summary>
        /// Ejecuta "UPDATE tabla SET asignacion WHERE condicion" con los textos tal como vienen. La
        /// sesión lleva NO_BACKSLASH_ESCAPES: una barra invertida en un texto se guarda como se
        /// escribió (la conexión vuelve al modo normal al devolverse al grupo).
        /// </summary>
        public void ActualizarCampo(string tabla, string asignacion, string condicion)
        {
            AccesoDatos.EnTransaccion(() =>
            {
                AccesoDatos.Ejecutar("SET SESSION sql_mode = CONCAT(@@SESSION.sql_mode, ',NO_BACKSLASH_ESCAPES')");
                AccesoDatos.Ejecutar("UPDATE " + tabla + " SET " + asignacion + " WHERE " + condicion);
            });
        }

        /// <summary>
        /// Envia al correo del cliente de la factura el XML del comprobante y la respuesta de Hacienda,
        /// por el servidor de correo que elige el parametro 12 ("1" CorreoMIRILIX, otro CorreoDRATATIA,
        /// en Configuracion). Devuelve false si el cliente no tiene correo o el envio falla.
        /// </summary>
        public bool EnviarCorreo(ComprobanteElectronico comprobanteElectronico, ComprobanteElectronicoMensaje comprobanteElectronicoMensaje)
        {
            string correo = AccesoDatos.Consultar<string>("SELECT c.CorreoElectronico FROM Factura f JOIN Cliente c ON c.IdCliente = f.IdCliente WHERE f.IdFactura = @IdEmitio",
                new { comprobanteElectronico.IdEmitio }).FirstOrDefault();
            if (string.IsNullOrWhiteSpace(correo))
                return false;
            string servidor = AccesoDatos.Obtener(new Parametro { IdParametro = 12 })?.Valor == "1" ? "CorreoMIRILIX." : "CorreoDRATATIA.";
            NameValueCollection valores = Configuracion.Valores;
            try
            {
                using (MailMessage mensaje = new MailMessage(valores[servidor + "Remitente"], correo.Trim(), "Comprobante electrónico " + comprobanteElectronico.Clave,
                    "Adjunto encontrará el comprobante electrónico y la respuesta de Hacienda."))
                using (SmtpClient smtp = new SmtpClient(valores[servidor + "Servidor"], int.Parse(valores[servidor + "Puerto"])))
                {
                    mensaje.Attachments.Add(Attachment.CreateAttachmentFromString(comprobanteElectronico.XML, comprobanteElectronico.Clave + ".xml", Encoding.UTF8, "application/xml"));
                    if (!string.IsNullOrEmpty(comprobanteElectronicoMensaje?.RespuestaXML))
                        mensaje.Attachments.Add(Attachment.CreateAttachmentFromString(comprobanteElectronicoMensaje.RespuestaXML, comprobanteElectronico.Clave + "_respuesta.xml", Encoding.UTF8, "application/xml"));
                    //Con usuario, el servidor pide autenticacion y conexion segura
                    if (!string.IsNullOrEmpty(valores[servidor + "Usuario"]))
                    {
                        smtp.Credentials = new NetworkCredential(valores[servidor + "Usuario"], valores[servidor + "Clave"]);
                        smtp.EnableSsl = true;
                    }
                    smtp.Send(mensaje);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Envia a Hacienda los comprobantes pendientes (Estado "01").
        /// </summary>
        public void EnviarFacturasPendientesHacienda()
        {
            new ComprobanteElectronicoLogicaNegocio().EnviarPendientes();
        }

        /// <summary>
        /// Consulta en Hacienda el estado de los comprobantes enviados (Estado "02") y guarda cada
        /// respuesta.
        /// </summary>
        public void ConsultarComprobantesPendiente()
        {
            new ComprobanteElectronicoLogicaNegocio().ConsultarPendientes();
        }
    }
}
