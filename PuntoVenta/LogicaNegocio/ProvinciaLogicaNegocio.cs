using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Provincias de Costa Rica.
    /// </summary>
    public class ProvinciaLogicaNegocio
    {
        /// <summary>
        /// Obtiene todas las provincias.
        /// </summary>
        public List<Provincia> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<Provincia>();
        }
    }
}
