using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Distritos de Costa Rica.
    /// </summary>
    public class DistritoLogicaNegocio
    {
        /// <summary>
        /// Consulta los distritos que cumplen el filtro (por IdProvincia e IdCanton).
        /// </summary>
        public List<Distrito> Consultar(Distrito filtro)
        {
            return AccesoDatos.Consultar(filtro);
        }
    }
}
