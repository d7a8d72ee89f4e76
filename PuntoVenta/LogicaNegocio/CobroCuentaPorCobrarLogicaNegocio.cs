using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de las líneas de los cobros.
    /// </summary>
    public class CobroCuentaPorCobrarLogicaNegocio
    {
        /// <summary>
        /// Líneas de cobro que cumplen el filtro (cada valor no nulo es una condición).
        /// </summary>
        public List<CobroCuentaPorCobrar> Consultar(CobroCuentaPorCobrar cobroCuentaPorCobrar)
        {
            return AccesoDatos.Consultar(cobroCuentaPorCobrar);
        }
    }
}
