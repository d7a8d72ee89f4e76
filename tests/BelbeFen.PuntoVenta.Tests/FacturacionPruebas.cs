/*
 * Drives invoicing end to end on the shared database and checks the effects in the tables, the
 * stock and the printed ticket. Helpers create catalog items with stock in warehouse 1, clients,
 * invoice lines priced by FacturaItemLogicaNegocio, and invoices assembled like the sales screen;
 * the tests then call RegistrarFactura and ImprimirFactura. Printing goes to a temporary file that
 * Impresora stores as parameter 2 along with the ticket options. Any printing test must therefore
 * call Impresora before registering and delete the file afterwards. Clearing parameter 2 makes
 * printing throw, which the tests use to check that a failed print rolls back the whole sale.
 * Renglon rebuilds a right-aligned ticket row so the expected text can be matched.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Facturación, lista de facturas e impresión del tiquete, como los llaman UCDetalleFactura,
    /// UCPago y UCListaFacturas.
    /// </summary>
    [Collection("BaseDatos")]
    public class FacturacionPruebas
    {
        private readonly FacturaLogicaNegocio facturas = new FacturaLogicaNegocio();
        private readonly FacturaItemLogicaNegocio lineas = new FacturaItemLogicaNegocio();

        /// <summary>
        /// Takes the first ten hex characters of a new GUID, which keeps names and identifications
        /// distinct across runs.
        /// </summary>
        private static string Unico() => Guid.NewGuid().ToString("N").Substring(0, 10);

        //Ítem de catálogo con 13% de impuesto y sus existencias en la bodega 1
        private static Item NuevoItem(decimal existencias)
        {
            // The price with tax, 1130, is 1000 plus 13%. The invoice totals below are built from
            // these two prices.
            Item item = new Item { Codigo = "C1", Nombre = "Art " + Unico(), ImpuestoPorcentaje = 13, PrecioSinImpuesto = 1000, PrecioConImpuesto = 1130, Estado = true };
            AccesoDatos.Insertar(item);
            // Stock is placed directly in warehouse 1, and Existencias reads it back to see how
            // much a sale took.
            AccesoDatos.Insertar(new BodegaInventario { IdBodega = 1, IdItem = item.IdItem, Existencias = existencias });
            return item;
        }

        private static decimal? Existencias(Item item) => AccesoDatos.Obtener(new BodegaInventario { IdBodega = 1, IdItem = item.IdItem }).Existencias;

        private static Cliente NuevoCliente()
        {
            Cliente cliente = new Cliente { TipoIdentificacion = "01", Identificacion = Unico(), Nombre = "Cliente " + Unico(), Estado = true };
            AccesoDatos.Insertar(cliente);
            return cliente;
        }

        //Línea como la arma AgregarItemFactura
        private FacturaItem Linea(Item item, decimal cantidad)
        {
            FacturaItem linea = new FacturaItem { IdItem = item.IdItem, Item = item, Comentario = item.Nombre, Cantidad = cantidad, PrecioSinImpuesto = item.PrecioSinImpuesto,
                PrecioConImpuesto = item.PrecioConImpuesto, DescuentoPorcentaje = 0, ImpuestoPorcentaje = item.ImpuestoPorcentaje };
            // Fills DescuentoMonto, SubTotal, TotalImpuestos and Total from quantity, price and
            // percentages. For example, 2 units at 1000 with 13% tax give a SubTotal of 2000, tax
            // of 260 and a Total of 2260.
            lineas.CalcularMontosItemFactura(linea);
            return linea;
        }

        //Factura como la arman Nuevo y Pagar de UCDetalleFactura
        private static Factura NuevaFactura(string modoPago, Cliente cliente, params FacturaItem[] items)
        {
            Factura factura = new Factura { FechaRegistro = DateTime.Now, IdCaja = 1, Estado = "02", ModoPago = modoPago, TipoComprobanteElectronico = "04", Vuelto = 0, ListadoFacturaItem = items.ToList() };
            if (cliente != null)
            {
                factura.IdCliente = cliente.IdCliente;
                factura.Cliente = cliente;
            }
            // Line numbers count down, so the first item passed gets the highest number and the
            // last one gets 1.
            int numero = items.Length;
            factura.ListadoFacturaItem.ForEach(x => x.NumeroLinea = numero--);
            factura.SubTotal = items.Sum(x => x.SubTotal);
            factura.DescuentoMonto = items.Sum(x => x.DescuentoMonto);
            factura.TotalImpuestos = items.Sum(x => x.TotalImpuestos);
            // Total is SubTotal plus taxes, rounded to whole units by Math.Round's default to-even
            // rounding. For the two-line sale: 2500 + 260 = 2760.
            factura.Total = Math.Round(factura.SubTotal.Value + factura.TotalImpuestos.Value, 0);
            return factura;
        }

        //Configura la impresora (parámetro 2) en un archivo temporal y los parámetros del tiquete
        private static string Impresora(string corte, string saltos, string totalIVI, string papel58)
        {
            // GetTempFileName creates an empty file, so the ticket text read later is exactly what
            // printing wrote there.
            string archivo = Path.GetTempFileName();
            // Parameter 2 receives the file path, and parameters 4, 5, 10 and 11 come from the
            // arguments. Parameters 6 and 7 hold the closing lines that the tickets are expected
            // to end with.
            foreach (var (id, valor) in new[] { (2, archivo), (4, corte), (5, saltos), (6, "Resolucion DGT-R-48-2016"), (7, "Gracias por su compra"), (10, totalIVI), (11, papel58) })
                BaseDatosPruebas.Parametro(id, valor);
            return archivo;
        }

        /// <summary>
        /// Pads the label so that the amount, formatted with N2, ends exactly at column ancho. The
        /// tests use 42 columns when parameter 11 is "0" and 32 when it is "1".
        /// </summary>
        private static string Renglon(string texto, decimal monto, int ancho) => texto.PadRight(ancho - monto.ToString("N2").Length) + monto.ToString("N2");

        [Fact]
        public void VentaDeContadoConDosMediosDePagoSeGuardaYSeImprime()
        {
            string archivo = Impresora("0", "0", "0", "0");
            Item item = NuevoItem(10);
            // This line has only an ad-hoc Item and no IdItem, and it costs 500 with no tax. The
            // stock check below expects it to leave inventory alone.
            FacturaItem comun = new FacturaItem { Item = new Item { Codigo = "N/A", Nombre = "Servicio" }, Comentario = "Servicio", Cantidad = 1, PrecioSinImpuesto = 500, PrecioConImpuesto = 500, DescuentoPorcentaje = 0, ImpuestoPorcentaje = 0 };
            lineas.CalcularMontosItemFactura(comun);
            Factura factura = NuevaFactura("01", null, comun, Linea(item, 2));
            // The payments add up to 3000 against a total of 2760, so the change is 240.
            factura.Vuelto = 240;
            factura.imprimirTiquete = true;
            factura.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "04", Monto = 1000, Comprobante = "TR-778" });
            factura.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "01", Monto = 2000 });
            // Numbering must continue from the highest stored number. The ?? 0 covers an empty
            // table, where the first invoice gets number 1.
            int anterior = facturas.ObtenerTodos().Max(x => x.Numero) ?? 0;

            facturas.RegistrarFactura(factura, "01");

            Assert.Equal(anterior + 1, factura.Numero);
            Assert.Equal(2760, AccesoDatos.Obtener(new Factura { IdFactura = factura.IdFactura }).Total);
            Assert.Equal(2, AccesoDatos.Consultar(new FacturaItem { IdFactura = factura.IdFactura }).Count);
            Assert.Equal("TR-778", AccesoDatos.Obtener(new FacturaMedioPago { IdFactura = factura.IdFactura, IdMedioPago = "04" }).Comprobante);
            // Two of the ten units were sold.
            Assert.Equal(8, Existencias(item));
            string tiquete = File.ReadAllText(archivo, Encoding.Latin1);
            File.Delete(archivo);
            Assert.Contains("Factura: " + factura.Numero, tiquete);
            // Rows are matched whole, padding included, so a change in ticket width or number
            // format fails here.
            Assert.Contains(Renglon("Transferencia TR-778", 1000, 42), tiquete);
            Assert.Contains(Renglon("Vuelto", 240, 42), tiquete);
            Assert.Contains(Renglon("TOTAL", 2760, 42), tiquete);
            // A new sale's ticket carries no reprint banner. With parameters 4 and 5 at "0", it
            // ends right after the last closing line.
            Assert.DoesNotContain("REIMPRESION", tiquete);
            Assert.EndsWith("Gracias por su compra\n", tiquete);
        }

        [Fact]
        public void ImpresionFallidaNoGuardaLaVentaYLaMismaFacturaSePagaDespues()
        {
            Item item = NuevoItem(10);
            Factura factura = NuevaFactura("01", null, Linea(item, 2));
            factura.imprimirTiquete = true;
            factura.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "01", Monto = 2260 });
            int anteriores = facturas.ObtenerTodos().Count;
            // An empty printer path makes printing fail inside RegistrarFactura.
            BaseDatosPruebas.Parametro(2, "");

            Assert.Throws<InvalidOperationException>(() => facturas.RegistrarFactura(factura, "01"));

            // Nothing of the failed sale may remain: no invoice, no lines, no payments, and stock
            // still at 10.
            Assert.Equal(anteriores, facturas.ObtenerTodos().Count);
            Assert.Empty(AccesoDatos.Consultar(new FacturaItem { IdFactura = factura.IdFactura }));
            Assert.Empty(AccesoDatos.Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura }));
            Assert.Equal(10, Existencias(item));

            // The same Factura object is registered again once the printer is set. The failed
            // attempt must therefore leave it reusable.
            string archivo = Impresora("0", "0", "0", "0");
            facturas.RegistrarFactura(factura, "01");

            File.Delete(archivo);
            Assert.Equal(anteriores + 1, facturas.ObtenerTodos().Count);
            Assert.Single(AccesoDatos.Consultar(new FacturaItem { IdFactura = factura.IdFactura }));
            Assert.Single(AccesoDatos.Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura }));
            Assert.Equal(8, Existencias(item));
        }

        [Fact]
        public void VentaACreditoAbreLaCuentaPorCobrarYRebajaExistencias()
        {
            Cliente cliente = NuevoCliente();
            Item item = NuevoItem(5);
            Factura factura = NuevaFactura("02", cliente, Linea(item, 3));

            facturas.RegistrarFactura(factura, "01");

            CuentaPorCobrar cuenta = AccesoDatos.Obtener(new CuentaPorCobrar { IdFactura = factura.IdFactura });
            Assert.Equal(cliente.IdCliente, cuenta.IdCliente);
            // The account opens for the full total, 3 × 1130 = 3390, and stock drops from 5 to 2.
            Assert.Equal(3390, cuenta.Saldo);
            Assert.Equal(2, Existencias(item));
            Assert.Empty(AccesoDatos.Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura }));
        }

        [Fact]
        public void AnularDesdeLaListaDevuelveExistenciasYCierraLaCuentaUnaSolaVez()
        {
            Cliente cliente = NuevoCliente();
            Item item = NuevoItem(5);
            Factura venta = NuevaFactura("02", cliente, Linea(item, 2));
            facturas.RegistrarFactura(venta, "01");
            // Reloads the invoice with its Cliente filled in, and that is the object that gets
            // annulled.
            Factura factura = facturas.ObtenerTodos().Single(x => x.IdFactura == venta.IdFactura);
            Assert.Equal(cliente.Nombre, factura.Cliente.Nombre);

            // Annulling twice must have the effect of annulling once: stock returns to 5, not 7,
            // and the account balance ends at 0.
            facturas.RegistrarFactura(factura, "07");
            facturas.RegistrarFactura(factura, "07");

            Assert.Equal("03", AccesoDatos.Obtener(new Factura { IdFactura = venta.IdFactura }).Estado);
            Assert.Equal(5, Existencias(item));
            Assert.Equal(0, AccesoDatos.Obtener(new CuentaPorCobrar { IdFactura = venta.IdFactura }).Saldo);
        }

        [Fact]
        public void ReimprimirDesdeLaListaEscribeElTiqueteEnLaImpresora()
        {
            Item item = NuevoItem(5);
            Factura venta = NuevaFactura("01", null, Linea(item, 1));
            venta.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "02", Monto = 1130, Ultimos4Digitos = "4321" });
            // A zero cash medium sits beside the card payment, and the ticket check below expects
            // it not to be printed.
            venta.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "01", Monto = 0 });
            facturas.RegistrarFactura(venta, "01");
            Factura factura = facturas.ObtenerTodos().Single(x => x.IdFactura == venta.IdFactura);
            // The lines are loaded into the invoice before printing so the ticket can show the
            // item name.
            factura.ListadoFacturaItem = lineas.ConsultarConDetalle(new FacturaItem { IdFactura = factura.IdFactura });
            BaseDatosPruebas.Parametro(2, "");
            // Reprinting with no printer configured throws the same InvalidOperationException as a
            // new sale.
            Assert.Throws<InvalidOperationException>(() => facturas.ImprimirFactura(factura, true));
            // This printer setup uses cut "1", three feeds, the tax-included total label and
            // narrow paper, so rows shrink to 32 columns.
            string archivo = Impresora("1", "3", "1", "1");

            facturas.ImprimirFactura(factura, true);

            string tiquete = File.ReadAllText(archivo, Encoding.Latin1);
            File.Delete(archivo);
            // With the reprint flag set, the ticket begins with a fixed prefix followed by the
            // reprint banner.
            Assert.StartsWith("\u001B@\u001Bt\u0010*** REIMPRESION ***", tiquete);
            Assert.Contains(item.Nombre, tiquete);
            Assert.Contains(Renglon("Tarjeta ****4321", 1130, 32), tiquete);
            Assert.Contains(Renglon("TOTAL IVI", 1130, 32), tiquete);
            Assert.DoesNotContain("Efectivo", tiquete);
            // After the two closing lines come three extra line feeds, matching parameter 5 at
            // "3", and then a trailing sequence. That sequence is absent from the first sale's
            // ticket, which was printed with parameter 4 at "0".
            Assert.EndsWith("Resolucion DGT-R-48-2016\nGracias por su compra\n\n\n\n\u001DV\u0001", tiquete);
        }

        [Fact]
        public void LineaConDescuentoEImpuestoYSuRecalculoAlUnirElMismoItem()
        {
            // SubTotal is preset to show that it gets overwritten from quantity and price.
            FacturaItem linea = new FacturaItem { Cantidad = 2, PrecioSinImpuesto = 1000, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13, SubTotal = 2000 };

            lineas.CalcularMontosItemFactura(linea);
            // 2 × 1000 = 2000; the 10% discount is 200, leaving a SubTotal of 1800; 13% tax on
            // that is 234, for a total of 2034.
            Assert.Equal(new decimal?[] { 200, 1800, 234, 2034 }, new[] { linea.DescuentoMonto, linea.SubTotal, linea.TotalImpuestos, linea.Total });

            //Con el parámetro 9 en "0" la pantalla suma 1 a la línea existente y la recalcula
            linea.Cantidad++;
            // With 3 units: 3000, a discount of 300, a SubTotal of 2700, tax of 351 and a total of
            // 3051.
            lineas.CalcularMontosItemFactura(linea);
            Assert.Equal(new decimal?[] { 300, 2700, 351, 3051 }, new[] { linea.DescuentoMonto, linea.SubTotal, linea.TotalImpuestos, linea.Total });
        }

        [Fact]
        public void LineaSegunTotalCalculaHaciaAtras()
        {
            // The starting PrecioSinImpuesto of 700 does not match the total, and the reverse
            // calculation must replace it.
            FacturaItem linea = new FacturaItem { Cantidad = 2, PrecioSinImpuesto = 700, DescuentoPorcentaje = 10, ImpuestoPorcentaje = 13, Total = 2034 };

            // Works back from Total: 2034 / 1.13 = 1800 after discount, / 0.9 = 2000 before
            // discount, / 2 units = 1000 per unit.
            lineas.CalcularMontosItemFacturaSegunTotal(linea);
            Assert.Equal(new decimal?[] { 1000, 200, 1800, 234, 2034 }, new[] { linea.PrecioSinImpuesto, linea.DescuentoMonto, linea.SubTotal, linea.TotalImpuestos, linea.Total });

            //Sin cantidad no se divide: se calcula desde el precio
            linea.Cantidad = 0;
            // With a quantity of 0, the calculation goes forward from the price instead, and 0
            // units give a total of 0.
            lineas.CalcularMontosItemFacturaSegunTotal(linea);
            Assert.Equal(0, linea.Total);
        }
    }
}
