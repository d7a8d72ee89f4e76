using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de los artículos y el cálculo de sus precios.
    /// </summary>
    public class ItemLogicaNegocio
    {
        /// <summary>
        /// Artículos que cumplen el filtro (cada valor no nulo es una condición). El nombre compara
        /// por el inicio del texto, porque la búsqueda corre mientras se escribe; un filtro vacío
        /// trae todos, también con el código de barras o el nombre en blanco (una caja sin texto).
        /// </summary>
        public List<Item> ConsultarConDetalle(Item item)
        {
            if (item.CodigoBarras == "")
                item.CodigoBarras = null;
            return AccesoDatos.Consultar(item, "Nombre");
        }

        /// <summary>
        /// Registra el artículo según la acción: "01" inserta (y deja el IdItem nuevo en el
        /// artículo), "02" modifica, "03" elimina. Con actualizarInventario las existencias quedan
        /// en el valor indicado en su primera bodega (la bodega 1 si aún no tiene).
        /// </summary>
        public void RegistrarItem(Item item, string accion, bool actualizarInventario, decimal existencias)
        {
            AccesoDatos.EnTransaccion(() =>
            {
                AccesoDatos.Registrar(item, accion);
                if (!actualizarInventario)
                    return;
                List<BodegaInventario> bodegas = AccesoDatos.Consultar(new BodegaInventario { IdItem = item.IdItem });
                if (bodegas.Count > 0)
                {
                    bodegas[0].Existencias = existencias;
                    AccesoDatos.Modificar(bodegas[0]);
                }
                else
                    AccesoDatos.Insertar(new BodegaInventario { IdBodega = 1, IdItem = item.IdItem, Existencias = existencias });
            });
        }

        /// <summary>
        /// Precio sin impuesto = costo x (1 + utilidad / 100). Los valores vacíos cuentan como 0.
        /// </summary>
        public void CalcularPrecioSinImpuesto(Item item)
        {
            item.PrecioSinImpuesto = (item.Costo ?? 0) * (1 + (item.Utilidad ?? 0) / 100);
        }

        /// <summary>
        /// Precio con impuesto = precio sin impuesto x (1 + porcentaje de impuesto / 100).
        /// </summary>
        public void CalcularPrecioConImpuesto(Item item)
        {
            item.PrecioConImpuesto = (item.PrecioSinImpuesto ?? 0) * (1 + (item.ImpuestoPorcentaje ?? 0) / 100);
        }

        /// <summary>
        /// Recalcula los dos precios a partir del costo.
        /// </summary>
        public void CalcularMonton(Item item)
        {
            CalcularPrecioSinImpuesto(item);
            CalcularPrecioConImpuesto(item);
        }

        /// <summary>
        /// Del precio con impuesto saca el precio sin impuesto y la utilidad sobre el costo.
        /// Con costo 0 la utilidad no se calcula.
        /// </summary>
        public void CalcularUtilidad(Item item)
        {
            item.PrecioSinImpuesto = (item.PrecioConImpuesto ?? 0) / (1 + (item.ImpuestoPorcentaje ?? 0) / 100);
            if ((item.Costo ?? 0) != 0)
                item.Utilidad = (item.PrecioSinImpuesto / item.Costo - 1) * 100;
        }
    }
}
