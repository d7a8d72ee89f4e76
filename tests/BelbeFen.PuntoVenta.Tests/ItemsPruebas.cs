/*
 * Tests ItemLogicaNegocio and BodegaInventarioLogicaNegocio on the shared database. Items are
 * built with prices derived from cost, registered with or without opening stock, searched by
 * barcode and by name, modified and removed. Inventory rows are listed together with their item
 * and warehouse. Each test puts a prefix from Unico into its item names, so a name search returns
 * only that test's items even though rows from other tests and earlier runs stay in the tables.
 * The price tests use no database and trace the cost, margin and tax arithmetic in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    [Collection("BaseDatos")]
    public class ItemsPruebas
    {
        private readonly ItemLogicaNegocio logica = new ItemLogicaNegocio();
        private readonly BodegaInventarioLogicaNegocio inventario = new BodegaInventarioLogicaNegocio();

        //Artículo como lo llena UCMantenimientoItem, con los precios calculados desde el costo
        private Item NuevoItem(string nombre)
        {
            // Codigo is the first 20 hex characters of one GUID, and CodigoBarras is a full second
            // GUID, so a search by either matches only this item.
            Item item = new Item { Nombre = nombre, TipoArticulo = "01", Codigo = Guid.NewGuid().ToString("N").Substring(0, 20),
                CodigoBarras = Guid.NewGuid().ToString("N"), Costo = 1000, Utilidad = 25, ImpuestoPorcentaje = 13,
                UnidadMedida = "Unid", Exento = false, Estado = true };
            // A cost of 1000 with a 25% margin gives 1250 before tax and 1412.5 with 13% tax.
            logica.CalcularMonton(item);
            return item;
        }

        private static string Unico() => Guid.NewGuid().ToString("N").Substring(0, 12);

        private List<BodegaInventario> Existencias(Item item) => inventario.ConsultarConDetalle(new BodegaInventario { IdItem = item.IdItem });

        [Fact]
        public void ItemSeCreaConExistenciasSeBuscaModificaYElimina()
        {
            string prefijo = Unico();
            Item item = NuevoItem(prefijo + " arroz");
            // With the flag true and a quantity of 5, a single stock row holding 5 is created in
            // warehouse 1.
            logica.RegistrarItem(item, "01", true, 5m);
            Assert.NotNull(item.IdItem);
            BodegaInventario fila = Assert.Single(Existencias(item));
            Assert.Equal(1, fila.IdBodega);
            Assert.Equal(5m, fila.Existencias);

            Item porCodigo = Assert.Single(logica.ConsultarConDetalle(new Item { CodigoBarras = item.CodigoBarras }));
            Assert.Equal(1412.5m, porCodigo.PrecioConImpuesto);
            Assert.Equal(13m, porCodigo.ImpuestoPorcentaje);
            // Searching by the prefix alone finds the item, so the name filter matches a fragment
            // of the name.
            Assert.Equal(item.IdItem, Assert.Single(logica.ConsultarConDetalle(new Item { Nombre = prefijo })).IdItem);

            porCodigo.Nombre = prefijo + " arroz integral";
            // With the flag false, the stock row stays at 5. With it true, the given quantity
            // replaces the stock, so the result is 8 and not 5 + 8.
            logica.RegistrarItem(porCodigo, "02", false, 0);
            Assert.Equal(5m, Assert.Single(Existencias(item)).Existencias);
            logica.RegistrarItem(porCodigo, "02", true, 8m);
            Assert.Equal(8m, Assert.Single(Existencias(item)).Existencias);
            Assert.Equal(porCodigo.Nombre, Assert.Single(logica.ConsultarConDetalle(new Item { Nombre = prefijo })).Nombre);

            // After this call, the barcode search returns nothing.
            logica.RegistrarItem(porCodigo, "03", false, 0);
            Assert.Empty(logica.ConsultarConDetalle(new Item { CodigoBarras = item.CodigoBarras }));
        }

        [Fact]
        public void FiltroVacioTraeTodosLosItems()
        {
            Item item = NuevoItem(Unico());
            logica.RegistrarItem(item, "01", false, 0);
            // Registering with the flag false creates no stock row at all.
            Assert.Empty(Existencias(item));
            Assert.Contains(logica.ConsultarConDetalle(new Item()), i => i.IdItem == item.IdItem);
            // An empty barcode acts like an unset one and filters nothing out.
            Assert.Contains(logica.ConsultarConDetalle(new Item { CodigoBarras = "" }), i => i.IdItem == item.IdItem);
        }

        [Fact]
        public void PreciosSeCalculanDesdeElCostoYHaciaAtras()
        {
            Item item = new Item { Costo = 1000, Utilidad = 25, ImpuestoPorcentaje = 13 };
            // Only PrecioSinImpuesto is set, 1000 × 1.25 = 1250. PrecioConImpuesto stays null
            // until CalcularPrecioConImpuesto runs.
            logica.CalcularPrecioSinImpuesto(item);
            Assert.Equal(1250m, item.PrecioSinImpuesto);
            Assert.Null(item.PrecioConImpuesto);
            logica.CalcularPrecioConImpuesto(item);
            Assert.Equal(1412.5m, item.PrecioConImpuesto);

            item.Costo = 2000;
            // CalcularMonton runs both steps: 2000 becomes 2500 before tax and 2825 after.
            logica.CalcularMonton(item);
            Assert.Equal(2500m, item.PrecioSinImpuesto);
            Assert.Equal(2825m, item.PrecioConImpuesto);

            item.PrecioConImpuesto = 3390;
            // Works back from the taxed price: 3390 / 1.13 = 3000, and (3000 − 2000) / 2000 gives
            // a 50% margin.
            logica.CalcularUtilidad(item);
            Assert.Equal(3000m, item.PrecioSinImpuesto);
            Assert.Equal(50m, item.Utilidad);
        }

        [Fact]
        public void PreciosConCostoEImpuestoVacios()
        {
            Item item = new Item { Utilidad = 25 };
            // A missing cost and tax produce prices of 0.
            logica.CalcularMonton(item);
            Assert.Equal(0m, item.PrecioSinImpuesto);
            Assert.Equal(0m, item.PrecioConImpuesto);

            item.PrecioConImpuesto = 500;
            // With no tax, the untaxed price equals the taxed one, 500. With no cost set, the
            // margin is left at 25.
            logica.CalcularUtilidad(item);
            Assert.Equal(500m, item.PrecioSinImpuesto);
            Assert.Equal(25m, item.Utilidad);
        }

        [Fact]
        public void ExistenciasSeListanConDetalleYFiltros()
        {
            // An inactive warehouse is added so the Estado filter has something to exclude.
            AccesoDatos.Insertar(new Bodega { Nombre = "Inactiva " + Unico(), Estado = false });
            List<Bodega> bodegas = new BodegaLogicaNegocio().Consultar(new Bodega { Estado = true });
            Assert.Contains(bodegas, b => b.IdBodega == 1);
            Assert.All(bodegas, b => Assert.True(b.Estado));

            string prefijo = Unico();
            Item primero = NuevoItem(prefijo + " a"), segundo = NuevoItem(prefijo + " b");
            logica.RegistrarItem(primero, "01", true, 3m);
            logica.RegistrarItem(segundo, "01", true, 4m);

            // The first argument is a row-limit clause passed as text, followed by an item code
            // and a name fragment. A null argument leaves that filter off.
            BodegaInventario porCodigo = Assert.Single(inventario.ObtenerTodosConDetalle("top(200)", primero.Codigo, null));
            Assert.Equal(primero.Nombre, porCodigo.Item.Nombre);
            // Each row comes back with Item and Bodega filled in.
            Assert.NotNull(porCodigo.Bodega.Nombre);
            Assert.Equal(3m, porCodigo.Existencias);
            Assert.Equal(2, inventario.ObtenerTodosConDetalle("top(200)", null, prefijo).Count);
            Assert.Contains(inventario.ObtenerTodosConDetalle("top(200)", null, null), b => b.IdItem == segundo.IdItem);
            // A null limit still returns rows, including this test's item.
            Assert.Contains(inventario.ObtenerTodosConDetalle(null, null, null), b => b.IdItem == segundo.IdItem);
        }

        [Fact]
        public void ElTopLimitaLasFilas()
        {
            string prefijo = Unico();
            logica.RegistrarItem(NuevoItem(prefijo + " a"), "01", true, 1m);
            logica.RegistrarItem(NuevoItem(prefijo + " b"), "01", true, 1m);
            // Two items match the prefix, but "top(1)" caps the result at one row.
            Assert.Single(inventario.ObtenerTodosConDetalle("top(1)", null, prefijo));
        }
    }
}
