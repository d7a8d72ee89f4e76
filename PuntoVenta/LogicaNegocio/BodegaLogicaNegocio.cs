using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de las bodegas.
    /// </summary>
    public class BodegaLogicaNegocio
    {
        /// <summary>
        /// Bodegas que cumplen el filtro (cada valor no nulo es una condición).
        /// </summary>
        public List<Bodega> Consultar(Bodega bodega)
        {
            return AccesoDatos.Consultar(bodega);
        }
    }
}
