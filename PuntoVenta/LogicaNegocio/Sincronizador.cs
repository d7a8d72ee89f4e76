using System;
using System.Threading;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Sincroniza en segundo plano los comprobantes electronicos pendientes con Hacienda.
    /// </summary>
    public static class Sincronizador
    {
        /// <summary>
        /// Envia los comprobantes pendientes y consulta su estado en Hacienda (hilo de MainWindow),
        /// una vuelta por minuto mientras el programa corre; un error se reintenta en la siguiente.
        /// </summary>
        public static void ConsultarComprobantesPendiente()
        {
            while (true)
            {
                try
                {
                    UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();
                    utilidades.EnviarFacturasPendientesHacienda();
                    utilidades.ConsultarComprobantesPendiente();
                }
                catch (Exception)
                {
                    //Sin conexion, sin base de datos o con datos del ATV incorrectos: se intenta de nuevo en la siguiente vuelta
                }
                Thread.Sleep(TimeSpan.FromMinutes(1));
            }
        }
    }
}
