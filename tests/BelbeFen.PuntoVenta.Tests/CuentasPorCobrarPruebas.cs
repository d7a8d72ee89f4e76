/*
 * Exercises accounts receivable and customer payments against the shared test database. Each test
 * registers a credit client, books credit sales through FacturaLogicaNegocio, and then either
 * lists the accounts or pays them. Cobrar builds its payment lines from Abiertas, so the amounts
 * passed to it are matched by position to the open accounts, in the order Consultar returns them.
 * The "BaseDatos" collection makes xUnit run these tests one at a time with the other classes that
 * share the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Cuentas por cobrar (UCListaCuentasPorCobrar) y cobros a clientes (UCMantenimientoCobroCliente).
    /// </summary>
    [Collection("BaseDatos")]
    public class CuentasPorCobrarPruebas
    {
        private readonly CuentaPorCobrarLogicaNegocio cuentas = new CuentaPorCobrarLogicaNegocio();

        private static Cliente NuevoCliente(string nombre)
        {
            // Credito is set so that a credit sale can be booked for this client. Every client
            // built here has the same identification, so the tests tell them apart by name or
            // IdCliente.
            Cliente cliente = new Cliente { TipoIdentificacion = "01", Identificacion = "109870654", Nombre = nombre, Credito = true, Estado = true };
            new ClienteLogicaNegocio().RegistrarCliente(cliente, "01");
            return cliente;
        }

        //Venta a crédito como la arma UCDetalleFactura, con una línea de texto libre
        private static Factura VentaACredito(Cliente cliente, decimal total)
        {
            // The sale has a single line with no tax, and both SubTotal and Total equal the given
            // amount. The account it opens is therefore expected to start with exactly that
            // balance, such as 1500 in the listing test.
            Factura factura = new Factura { FechaRegistro = DateTime.Now, Estado = "02", ModoPago = "02", IdCliente = cliente.IdCliente, Cliente = cliente,
                Vuelto = 0, TipoComprobanteElectronico = "04", SubTotal = total, TotalImpuestos = 0, Total = total };
            // The line has a comment but no IdItem, so it stands for a free-text service rather
            // than a catalog item.
            factura.ListadoFacturaItem.Add(new FacturaItem { NumeroLinea = 1, Comentario = "Servicio", Cantidad = 1, PrecioSinImpuesto = total,
                PrecioConImpuesto = total, DescuentoPorcentaje = 0, DescuentoMonto = 0, ImpuestoPorcentaje = 0, SubTotal = total, TotalImpuestos = 0, Total = total });
            new FacturaLogicaNegocio().RegistrarFactura(factura, "01");
            return factura;
        }

        //Cuentas que la pantalla de cobros ofrece al elegir el cliente
        private List<CuentaPorCobrar> Abiertas(Cliente cliente)
        {
            // Accounts with a Saldo of 0 are dropped here, which is how a fully paid account stops
            // being offered.
            return cuentas.Consultar(new CuentaPorCobrar { IdCliente = cliente.IdCliente }).Where(x => x.Saldo > 0).ToList();
        }

        //Como UCMantenimientoCobroCliente.Pagar: una línea por cuenta abierta con lo digitado, pagado por transferencia
        private Cobro Cobrar(Cliente cliente, params decimal[] montos)
        {
            // montos[i] goes to the i-th open account, so passing fewer amounts than there are
            // open accounts throws IndexOutOfRangeException. SaldoFinal is worked out here: a
            // balance of 1000 paid with 600 leaves 400.
            List<CobroCuentaPorCobrar> lineas = Abiertas(cliente).Select((c, i) => new CobroCuentaPorCobrar
                { IdCuentaPorCobrar = c.IdCuentaPorCobrar, SaldoInicial = c.Saldo, MontoCobrado = montos[i], SaldoFinal = c.Saldo - montos[i] }).ToList();
            Cobro cobro = new Cobro { Login = "cajero", IdCliente = cliente.IdCliente, Cliente = cliente, listaCobroCuentaPorCobrar = lineas,
                Monto = lineas.Sum(l => l.MontoCobrado), Vuelto = 0, FechaRegistro = DateTime.Now, Estado = "02" };
            // The whole amount goes on the transfer medium with its voucher, so reading the
            // payment back checks that the voucher survives. A zero-amount second medium is added
            // as well.
            cobro.listaCobroMedioPago.Add(new CobroMedioPago { IdMedioPago = "04", Monto = cobro.Monto, Comprobante = "TRF-778899" });
            cobro.listaCobroMedioPago.Add(new CobroMedioPago { IdMedioPago = "01", Monto = 0 });
            new CobroLogicaNegocio().RegistrarCobro(cobro, "01");
            return cobro;
        }

        [Fact]
        public void LasCuentasDeUnaVentaACreditoSeListanPorNombreDeCliente()
        {
            // The two clients share a surname. The partial-name filter must match the whole typed
            // fragment, so only the first client's account comes back.
            Factura factura = VentaACredito(NuevoCliente("Marta Ugalde Solís"), 1500m);
            VentaACredito(NuevoCliente("Mario Ugalde Rojas"), 50m);

            CuentaPorCobrar filtro = new CuentaPorCobrar();
            // This writes through the Cliente that a new CuentaPorCobrar already holds. The other
            // fields stay unset so they do not narrow the search.
            filtro.Cliente.Nombre = "Marta Ugal";
            CuentaPorCobrar cuenta = Assert.Single(cuentas.ConsultarConDetalle(filtro));

            Assert.Equal(factura.IdFactura, cuenta.IdFactura);
            Assert.Equal("Marta Ugalde Solís", cuenta.Cliente.Nombre);
            Assert.Equal(1500m, cuenta.Saldo);
            // An empty filter must list every account, including this one.
            Assert.Contains(cuentas.ConsultarConDetalle(new CuentaPorCobrar()), c => c.IdFactura == factura.IdFactura);
        }

        [Fact]
        public void UnCobroPagaParteDeUnaCuentaYTodaOtra()
        {
            Cliente cliente = NuevoCliente("Rafael Mora Vega");
            VentaACredito(cliente, 1000m);
            VentaACredito(cliente, 400m);

            // One payment totalling 1000 covers 600 of the 1000 account and all of the 400
            // account.
            Cobro cobro = Cobrar(cliente, 600m, 400m);

            Cobro leido = new CobroLogicaNegocio().ConsultarConDetalle(new Cobro()).Single(c => c.IdCobro == cobro.IdCobro);
            Assert.Equal(1000m, leido.Monto);
            Assert.Contains(leido.listaCobroMedioPago, m => m.IdMedioPago == "04" && m.Monto == 1000m && m.Comprobante == "TRF-778899");
            Assert.Equal(new decimal?[] { 600m, 400m },
                new CobroCuentaPorCobrarLogicaNegocio().Consultar(new CobroCuentaPorCobrar { IdCobro = cobro.IdCobro }).Select(l => l.MontoCobrado));
            // Balances are compared in the order Consultar returns them: 1000 − 600 leaves 400,
            // and 400 − 400 leaves 0.
            Assert.Equal(new decimal?[] { 400m, 0m }, cuentas.Consultar(new CuentaPorCobrar { IdCliente = cliente.IdCliente }).Select(c => c.Saldo));
        }

        [Fact]
        public void LaCuentaPagadaNoSeOfreceYLasLineasEnCeroNoSeGuardan()
        {
            Cliente cliente = NuevoCliente("Lucía Brenes Mata");
            VentaACredito(cliente, 300m);
            VentaACredito(cliente, 200m);

            // The second account gets a zero line, and only the 300 line is expected to be stored.
            Cobro cobro = Cobrar(cliente, 300m, 0m);

            Assert.Single(new CobroCuentaPorCobrarLogicaNegocio().Consultar(new CobroCuentaPorCobrar { IdCobro = cobro.IdCobro }));
            // The first account now has a Saldo of 0, so Abiertas returns only the untouched 200
            // account.
            Assert.Equal(200m, Assert.Single(Abiertas(cliente)).Saldo);
        }
    }
}
