using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Comun;
using Newtonsoft.Json.Linq;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Llamadas al servicio de tokens y a la API de recepción de Hacienda, con las direcciones de
    /// Configuracion (HaciendaUrlToken, HaciendaClientId, HaciendaUrlRecepcion).
    /// </summary>
    internal static class ServicioHacienda
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private static string UrlRecepcion => (Configuracion.Valores["HaciendaUrlRecepcion"] ?? "").TrimEnd('/');

        /// <summary>
        /// Token de acceso para el usuario y la contraseña del ATV; null si se rechazan.
        /// </summary>
        internal static string Token(string usuario, string clave)
        {
            FormUrlEncodedContent formulario = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["client_id"] = Configuracion.Valores["HaciendaClientId"],
                ["username"] = usuario,
                ["password"] = clave,
            });
            using (HttpResponseMessage respuesta = http.PostAsync(Configuracion.Valores["HaciendaUrlToken"], formulario).GetAwaiter().GetResult())
            {
                if (!respuesta.IsSuccessStatusCode)
                    return null;
                return (string)JObject.Parse(respuesta.Content.ReadAsStringAsync().GetAwaiter().GetResult())["access_token"];
            }
        }

        /// <summary>
        /// Envía el comprobante (POST /recepcion). Devuelve null si Hacienda lo recibió; si no, la
        /// causa que da (X-Error-Cause) o el código de la respuesta. Un 401 es una excepción.
        /// </summary>
        internal static string Enviar(JObject cuerpo, string token)
        {
            using (HttpRequestMessage solicitud = new HttpRequestMessage(HttpMethod.Post, UrlRecepcion + "/recepcion"))
            {
                solicitud.Headers.Add("Authorization", "Bearer " + token);
                solicitud.Content = new StringContent(cuerpo.ToString(), Encoding.UTF8, "application/json");
                using (HttpResponseMessage respuesta = http.SendAsync(solicitud).GetAwaiter().GetResult())
                {
                    if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                        throw new InvalidOperationException("Hacienda no aceptó el token de acceso.");
                    if (respuesta.IsSuccessStatusCode)
                        return null;
                    return respuesta.Headers.TryGetValues("X-Error-Cause", out IEnumerable<string> causa) ? causa.First() : respuesta.StatusCode.ToString();
                }
            }
        }

        /// <summary>
        /// Estado del comprobante (GET /recepcion/{llave}): clave, fecha, ind-estado y
        /// respuesta-xml; null si Hacienda aún no lo tiene.
        /// </summary>
        internal static JObject Consultar(string llave, string token)
        {
            using (HttpRequestMessage solicitud = new HttpRequestMessage(HttpMethod.Get, UrlRecepcion + "/recepcion/" + llave))
            {
                solicitud.Headers.Add("Authorization", "Bearer " + token);
                using (HttpResponseMessage respuesta = http.SendAsync(solicitud).GetAwaiter().GetResult())
                {
                    if (respuesta.StatusCode == HttpStatusCode.NotFound)
                        return null;
                    respuesta.EnsureSuccessStatusCode();
                    return JObject.Parse(respuesta.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                }
            }
        }

        /// <summary>
        /// Indica si el servidor de recepción de Hacienda responde (cualquier respuesta cuenta).
        /// </summary>
        internal static bool HayConexion()
        {
            try
            {
                using (CancellationTokenSource espera = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                using (http.GetAsync(UrlRecepcion + "/recepcion", espera.Token).GetAwaiter().GetResult())
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
