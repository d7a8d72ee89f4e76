using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de los movimientos de inventario.
    /// </summary>
    public class MovimientoInventarioLogicaNegocio
    {
        /// <summary>
        /// Todos los movimientos de inventario (sin sus líneas).
        /// </summary>
        public List<MovimientoInventario> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<MovimientoInventario>();
        }

        /// <summary>
        /// Registra el movimiento ("01" inserta) con sus líneas y aplica cada línea a las
        /// existencias de su bodega (la 1 si la línea no trae): TipoMovimiento "01" entrada suma,
        /// "02" salida resta. Todo en una sola transacción. Con otra acción (un movimiento ya
        /// guardado, escogido en el historial) no registra nada.
        /// </summary>
        public void RegistrarMovimientoInventario(MovimientoInventario movimiento, string accion)
        {
            if (accion != "01")
                return;
            decimal signo = movimiento.TipoMovimiento == "01" ? 1 : movimiento.TipoMovimiento == "02" ? -1 : 0;
            BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();
            AccesoDatos.EnTransaccion(() =>
            {
                AccesoDatos.Insertar(movimiento);
                foreach (MovimientoInventarioItem linea in movimiento.listaMovimientoInventarioItems ?? new List<MovimientoInventarioItem>())
                {
                    linea.IdMovimientoInventario = movimiento.IdMovimientoInventario;
                    linea.IdBodega = linea.IdBodega ?? 1;
                    AccesoDatos.Insertar(linea);
                    if (signo * (linea.Cantidad ?? 0) != 0)
                        bodegaInventarioLogicaNegocio.ActualizarExistencias(linea.IdBodega.Value, linea.IdItem.Value, signo * linea.Cantidad.Value);
                }
            });
        }
    }
}
