/*
 * Creates a money movement through MovimientoDineroLogicaNegocio and finds it again among all
 * stored movements by its GUID document. It then edits the type and amount and checks that the
 * same single record now holds the new values.
 */
using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Entradas y salidas de dinero (UCMantenimientoMovimientoDinero).
    /// </summary>
    [Collection("BaseDatos")]
    public class MovimientosDineroPruebas
    {
        private readonly MovimientoDineroLogicaNegocio movimientoDineroLogicaNegocio = new MovimientoDineroLogicaNegocio();

        //Un movimiento nuevo como lo arma la pantalla (Nuevo y los campos enlazados)
        private static MovimientoDinero NuevoMovimiento(string documento) => new MovimientoDinero
        {
            Estado = "02", Login = "dinero", IdCaja = 7, FechaRegistro = DateTime.Now,
            TipoMovimiento = "01", Motivo = "Cambio", Monto = 2500m, Documento = documento
        };

        [Fact]
        public void MovimientoDinero_SeCreaYSeEdita()
        {
            // A GUID document keeps the lookup unique even though earlier runs leave movements
            // behind.
            string documento = Guid.NewGuid().ToString("N");
            movimientoDineroLogicaNegocio.RegistrarMovimientoDinero(NuevoMovimiento(documento), "01");

            MovimientoDinero guardado = Assert.Single(movimientoDineroLogicaNegocio.ObtenerTodos(), m => m.Documento == documento);
            Assert.Equal(("01", "Cambio", 2500m, 7), (guardado.TipoMovimiento, guardado.Motivo, guardado.Monto.Value, guardado.IdCaja.Value));

            guardado.TipoMovimiento = "02";
            guardado.Monto = 800m;
            // The edited object is saved with the other action code. Assert.Single then shows that
            // the record was updated rather than a second one added.
            movimientoDineroLogicaNegocio.RegistrarMovimientoDinero(guardado, "02");
            MovimientoDinero editado = Assert.Single(movimientoDineroLogicaNegocio.ObtenerTodos(), m => m.Documento == documento);
            Assert.Equal(("02", 800m), (editado.TipoMovimiento, editado.Monto.Value));
        }
    }
}
