using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Cantones de Costa Rica.
    /// </summary>
    public class CantonLogicaNegocio
    {
        /// <summary>
        /// Consulta los cantones que cumplen el filtro (por IdProvincia).
        /// </summary>
        public List<Canton> Consultar(Canton filtro)
        {
            return AccesoDatos.Consultar(filtro);
        }
    }
}
