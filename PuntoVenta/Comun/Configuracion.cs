using System.Collections.Specialized;
using System.Configuration;

namespace Comun
{
    /// <summary>
    /// Valores de configuración del sistema: los de appSettings de BelbeFen.exe.config, que se
    /// pueden cambiar desde el código. Llaves: HaciendaUrlToken, HaciendaClientId,
    /// HaciendaUrlRecepcion y, para cada servidor de correo del parámetro 12 (CorreoMIRILIX,
    /// CorreoDRATATIA), .Servidor, .Puerto, .Usuario, .Clave y .Remitente.
    /// </summary>
    internal static class Configuracion
    {
        public static NameValueCollection Valores { get; } = new NameValueCollection(ConfigurationManager.AppSettings);
    }
}
