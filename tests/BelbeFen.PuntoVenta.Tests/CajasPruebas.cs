/*
 * Tests opening and closing cash boxes against the shared test database, using CajaLogicaNegocio
 * only. Each test creates its own user and terminal with NuevaCaja and opens boxes with AbrirCaja.
 * It then reads them back with ConsultarConDetalle, filtered by login and state "01" or by IdCaja.
 */
using System;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Apertura y cierre de cajas (UCDetalleCaja) y la consulta de las cajas abiertas del usuario.
    /// </summary>
    [Collection("BaseDatos")]
    public class CajasPruebas
    {
        private readonly CajaLogicaNegocio cajaLogicaNegocio = new CajaLogicaNegocio();

        //Un usuario nuevo y una caja abierta por él, como la arma UCDetalleCaja
        private static Caja NuevaCaja(out string login)
        {
            // Eight hex characters of a new GUID make the login unique, so boxes left by other
            // tests never show up under this user.
            login = "caja" + Guid.NewGuid().ToString("N").Substring(0, 8);
            AccesoDatos.Insertar(new Usuario { Login = login, Nombre = "Cajero " + login });
            int idTerminal = AccesoDatos.Insertar(new Terminal { Nombre = "T" + login, Estado = true });
            // The box is only built here, not stored. AbrirCaja inserts it and fills IdCaja, which
            // the tests compare afterwards.
            return new Caja { IdTerminal = idTerminal, MontoApertura = 5000m, Observaciones = "Fondo", Login = login };
        }

        [Fact]
        public void AbrirCaja_SeEncuentraAbiertaYSeCierra()
        {
            Caja caja = NuevaCaja(out string login);
            cajaLogicaNegocio.AbrirCaja(caja);

            // Assert.Single proves the new user has exactly one open box. The detail query also
            // fills Terminal and Usuario, which are checked below.
            Caja abierta = Assert.Single(cajaLogicaNegocio.ConsultarConDetalle(new Caja { Login = login, Estado = "01" }));
            Assert.Equal((caja.IdCaja, 5000m, "Fondo"), (abierta.IdCaja, abierta.MontoApertura.Value, abierta.Observaciones));
            Assert.NotNull(abierta.FechaApertura);
            Assert.Equal(caja.IdTerminal, abierta.Terminal.IdTerminal);
            Assert.Equal("Cajero " + login, abierta.Usuario.Nombre);

            // Closing needs only the IdCaja and the login of the user who closes it. Afterwards
            // the state reads "02" and FechaCierre is set.
            cajaLogicaNegocio.CerrarCaja(new Caja { IdCaja = caja.IdCaja }, login);
            Caja cerrada = Assert.Single(cajaLogicaNegocio.ConsultarConDetalle(new Caja { IdCaja = caja.IdCaja }));
            Assert.Equal("02", cerrada.Estado);
            Assert.NotNull(cerrada.FechaCierre);
        }

        [Fact]
        public void CerrarCajaDeOtroUsuario_SeRechazaYSigueAbierta()
        {
            Caja caja = NuevaCaja(out string login);
            cajaLogicaNegocio.AbrirCaja(caja);

            // A different login makes CerrarCaja throw InvalidOperationException, and the box is
            // still found open afterwards.
            Exception error = Assert.Throws<InvalidOperationException>(() => cajaLogicaNegocio.CerrarCaja(new Caja { IdCaja = caja.IdCaja }, "otro" + login));
            Assert.Equal("Solo el usuario que abrió la caja la puede cerrar.", error.Message);
            Assert.Single(cajaLogicaNegocio.ConsultarConDetalle(new Caja { Login = login, Estado = "01" }));
        }

        [Fact]
        public void CajaCerrada_YaNoSeEncuentraAbierta()
        {
            Caja cerrada = NuevaCaja(out string login);
            // A second box for the same user and terminal, so the query below must tell the closed
            // box from the one still open.
            Caja otra = new Caja { IdTerminal = cerrada.IdTerminal, MontoApertura = 0m, Login = login };
            cajaLogicaNegocio.AbrirCaja(cerrada);
            cajaLogicaNegocio.AbrirCaja(otra);
            cajaLogicaNegocio.CerrarCaja(cerrada, login);

            Assert.Equal(otra.IdCaja, Assert.Single(cajaLogicaNegocio.ConsultarConDetalle(new Caja { Login = login, Estado = "01" })).IdCaja);
        }
    }
}
