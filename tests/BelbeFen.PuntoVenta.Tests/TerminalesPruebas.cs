/*
 * Exercises terminal maintenance: register with an operation code, read back by id, and filter the
 * list by active state. Because the tests share the database collection, they run one after
 * another and match rows by the id the business layer assigns, instead of assuming an empty table.
 */
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Mantenimiento de terminales (UCMantenimientoTerminal) y la lista de activas (UCDetalleCaja).
    /// </summary>
    [Collection("BaseDatos")]
    public class TerminalesPruebas
    {
        private readonly TerminalLogicaNegocio negocio = new TerminalLogicaNegocio();

        [Fact]
        public void UnaTerminalSeCreaModificaYElimina()
        {
            Terminal terminal = new Terminal { Nombre = "Terminal barra", Estado = true };
            negocio.RegistrarTerminal(terminal, "01");
            // RegistrarTerminal is expected to fill IdTerminal on the passed object, and every
            // later lookup in this test depends on that id.
            Assert.NotNull(terminal.IdTerminal);
            Assert.Contains(negocio.ObtenerTodos(), t => t.IdTerminal == terminal.IdTerminal && t.Nombre == "Terminal barra");

            terminal.Nombre = "Terminal terraza";
            terminal.Estado = false;
            negocio.RegistrarTerminal(terminal, "02");
            Terminal leida = negocio.Obtener(new Terminal { IdTerminal = terminal.IdTerminal });
            Assert.Equal("Terminal terraza", leida.Nombre);
            Assert.False(leida.Estado);

            negocio.RegistrarTerminal(terminal, "03");
            // After "03", Obtener must return null rather than throw for the missing id.
            Assert.Null(negocio.Obtener(new Terminal { IdTerminal = terminal.IdTerminal }));
        }

        [Fact]
        public void LaListaDeActivasDejaFueraLasInactivas()
        {
            Terminal activa = new Terminal { Nombre = "Terminal activa", Estado = true };
            Terminal inactiva = new Terminal { Nombre = "Terminal inactiva", Estado = false };
            negocio.RegistrarTerminal(activa, "01");
            negocio.RegistrarTerminal(inactiva, "01");

            // Only Estado is set on the filter. Both terminals stay in the table afterwards, so
            // the checks rely on their ids.
            var lista = negocio.Consultar(new Terminal { Estado = true });

            Assert.Contains(lista, t => t.IdTerminal == activa.IdTerminal);
            Assert.DoesNotContain(lista, t => t.IdTerminal == inactiva.IdTerminal);
        }
    }
}
