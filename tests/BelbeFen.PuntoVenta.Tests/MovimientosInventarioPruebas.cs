/*
 * Checks that inventory movements change warehouse stock through
 * MovimientoInventarioLogicaNegocio. An incoming and an outgoing movement are registered for a new
 * item. The resulting stock row and the stored header and line are then read back. Saving an
 * existing movement again must leave the stock alone. A second test shows that taking stock out of
 * a warehouse with no row for the item creates that row with a negative amount.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Movimientos de inventario (UCMantenimientoMovimientoInventario) y su efecto en las existencias.
    /// </summary>
    [Collection("BaseDatos")]
    public class MovimientosInventarioPruebas
    {
        private readonly MovimientoInventarioLogicaNegocio movimientoInventarioLogicaNegocio = new MovimientoInventarioLogicaNegocio();

        /// <summary>
        /// Insertar returns the new item id, which the movements and stock queries use directly.
        /// </summary>
        private static int NuevoItem() => AccesoDatos.Insertar(new Item { Nombre = "Mov " + Guid.NewGuid().ToString("N"), Estado = true });

        //Encabezado con una línea, como lo arma la pantalla al guardar
        private static MovimientoInventario Movimiento(string tipo, int idItem, int idBodega, decimal cantidad) => new MovimientoInventario
        {
            TipoMovimiento = tipo, Motivo = "01", Justificacion = "Conteo", FechaRegistro = DateTime.Now, Login = "bodeguero",
            listaMovimientoInventarioItems = new List<MovimientoInventarioItem> { new MovimientoInventarioItem
                { IdBodega = idBodega, Cantidad = cantidad, Lote = "L7", FechaVencimiento = new DateTime(2030, 1, 31), IdItem = idItem } }
        };

        /// <summary>
        /// Filters by item and warehouse together, so at most the one row for that pair is
        /// expected.
        /// </summary>
        private static List<BodegaInventario> Existencias(int idItem, int idBodega) =>
            new BodegaInventarioLogicaNegocio().ConsultarConDetalle(new BodegaInventario { IdItem = idItem, IdBodega = idBodega });

        [Fact]
        public void EntradaYSalida_MuevenExistenciasYSeLeenSusLineas()
        {
            int idItem = NuevoItem();
            MovimientoInventario entrada = Movimiento("01", idItem, 1, 10m);
            // An entry of 10 followed by an exit of 4 in warehouse 1 leaves 6.
            movimientoInventarioLogicaNegocio.RegistrarMovimientoInventario(entrada, "01");
            movimientoInventarioLogicaNegocio.RegistrarMovimientoInventario(Movimiento("02", idItem, 1, 4m), "01");

            Assert.Equal(6m, Assert.Single(Existencias(idItem, 1)).Existencias);
            MovimientoInventario listado = Assert.Single(movimientoInventarioLogicaNegocio.ObtenerTodos(), m => m.IdMovimientoInventario == entrada.IdMovimientoInventario);
            Assert.Equal(("01", "01", "Conteo"), (listado.TipoMovimiento, listado.Motivo, listado.Justificacion));
            MovimientoInventarioItem linea = Assert.Single(new MovimientoInventarioItemLogicaNegocio()
                .ConsultarConDetalle(new MovimientoInventarioItem { IdMovimientoInventario = entrada.IdMovimientoInventario }));
            // The line read back comes with its Item filled in, so the item id is taken from
            // there.
            Assert.Equal((10m, "L7", new DateTime(2030, 1, 31), idItem), (linea.Cantidad.Value, linea.Lote, linea.FechaVencimiento.Value, linea.Item.IdItem.Value));

            //El movimiento escogido en el historial se guarda con la acción "02": no se registra otra vez
            listado.listaMovimientoInventarioItems = new List<MovimientoInventarioItem> { linea };
            movimientoInventarioLogicaNegocio.RegistrarMovimientoInventario(listado, "02");
            Assert.Equal(6m, Assert.Single(Existencias(idItem, 1)).Existencias);
        }

        [Fact]
        public void SalidaDeBodegaSinExistencias_CreaLaFilaEnNegativo()
        {
            int idItem = NuevoItem();
            // A fresh warehouse guarantees the item has no stock row there before the exit.
            int idBodega = AccesoDatos.Insertar(new Bodega { Nombre = "Bodega " + idItem, Estado = true });
            movimientoInventarioLogicaNegocio.RegistrarMovimientoInventario(Movimiento("02", idItem, idBodega, 3m), "01");

            Assert.Equal(-3m, Assert.Single(Existencias(idItem, idBodega)).Existencias);
            // Only the chosen warehouse is touched, and warehouse 1 gets no row for the item.
            Assert.Empty(Existencias(idItem, 1));
        }
    }
}
