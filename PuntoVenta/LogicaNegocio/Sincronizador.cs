using System;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Sincroniza en segundo plano los comprobantes electronicos pendientes con Hacienda.
    /// </summary>
    public static class Sincronizador
    {
        /// <summary>
        /// Envia los comprobantes pendientes y consulta su estado en Hacienda (hilo de MainWindow).
        /// </summary>
        public static void ConsultarComprobantesPendiente()
        {
            throw new NotImplementedException("Issue 8: sincronizacion de comprobantes con Hacienda.");
        }
    }
}
