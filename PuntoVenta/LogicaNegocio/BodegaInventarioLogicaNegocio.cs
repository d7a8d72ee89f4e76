using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de las existencias de cada artículo por bodega.
    /// </summary>
    public class BodegaInventarioLogicaNegocio
    {
        /// <summary>
        /// Existencias que cumplen el filtro (cada valor no nulo es una condición), cada una con
        /// su artículo y su bodega.
        /// </summary>
        public List<BodegaInventario> ConsultarConDetalle(BodegaInventario bodegaInventario)
        {
            return CargarDetalle(AccesoDatos.Consultar(bodegaInventario));
        }

        /// <summary>
        /// Existencias con su artículo y su bodega, ordenadas por nombre del artículo. top ("top(200)")
        /// limita las filas al número que trae; nulo no limita. codigo filtra por el código del
        /// artículo y nombre por el inicio de su nombre; nulos no filtran.
        /// </summary>
        public List<BodegaInventario> ObtenerTodosConDetalle(string top, string codigo, string nombre)
        {
            Match limite = Regex.Match(top ?? "", @"\d+");
            string sql = "SELECT bi.* FROM BodegaInventario bi JOIN Item i ON i.IdItem = bi.IdItem"
                + " WHERE (@codigo IS NULL OR i.Codigo = @codigo) AND (@nombre IS NULL OR i.Nombre LIKE CONCAT(@nombre, '%'))"
                + " ORDER BY i.Nombre, bi.IdBodega" + (limite.Success ? " LIMIT @limite" : "");
            return CargarDetalle(AccesoDatos.Consultar<BodegaInventario>(sql,
                new { codigo, nombre, limite = limite.Success ? int.Parse(limite.Value) : 0 }));
        }

        /// <summary>
        /// Suma la cantidad (negativa para restar) a las existencias del artículo en la bodega;
        /// si el artículo aún no tiene fila en esa bodega, la crea con esa cantidad.
        /// </summary>
        internal void ActualizarExistencias(int idBodega, int idItem, decimal cantidad)
        {
            AccesoDatos.Ejecutar("INSERT INTO BodegaInventario (IdBodega, IdItem, Existencias) VALUES (@idBodega, @idItem, @cantidad)"
                + " ON DUPLICATE KEY UPDATE Existencias = COALESCE(Existencias, 0) + @cantidad", new { idBodega, idItem, cantidad });
        }

        //Carga el artículo y la bodega de cada fila con una consulta por tabla
        private static List<BodegaInventario> CargarDetalle(List<BodegaInventario> lista)
        {
            if (lista.Count == 0)
                return lista;
            Dictionary<int?, Item> items = AccesoDatos.Consultar<Item>("SELECT * FROM Item WHERE IdItem IN @ids",
                new { ids = lista.Where(b => b.IdItem != null).Select(b => b.IdItem.Value).Distinct().ToList() }).ToDictionary(i => i.IdItem);
            Dictionary<int?, Bodega> bodegas = AccesoDatos.ObtenerTodos<Bodega>().ToDictionary(b => b.IdBodega);
            foreach (BodegaInventario fila in lista)
            {
                fila.Item = fila.IdItem != null && items.TryGetValue(fila.IdItem, out Item item) ? item : null;
                fila.Bodega = fila.IdBodega != null && bodegas.TryGetValue(fila.IdBodega, out Bodega bodega) ? bodega : null;
            }
            return lista;
        }
    }
}
