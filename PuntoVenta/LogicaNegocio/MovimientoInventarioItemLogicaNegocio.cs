using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de las líneas de los movimientos de inventario.
    /// </summary>
    public class MovimientoInventarioItemLogicaNegocio
    {
        /// <summary>
        /// Líneas que cumplen el filtro (cada valor no nulo es una condición), cada una con su artículo.
        /// </summary>
        public List<MovimientoInventarioItem> ConsultarConDetalle(MovimientoInventarioItem movimientoInventarioItem)
        {
            List<MovimientoInventarioItem> lista = AccesoDatos.Consultar(movimientoInventarioItem);
            foreach (MovimientoInventarioItem linea in lista)
            {
                if (linea.IdItem != null)
                    linea.Item = AccesoDatos.Obtener(new Item { IdItem = linea.IdItem });
            }
            return lista;
        }
    }
}
