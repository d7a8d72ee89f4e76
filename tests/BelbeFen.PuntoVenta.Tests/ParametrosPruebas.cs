/*
 * Tests that saving a system parameter inserts it the first time and overwrites its value
 * afterwards. A helper picks between insert and update the same way the parameters screen does,
 * and all of it runs against the shared database.
 */
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Parámetros del sistema (UCParametros).
    /// </summary>
    [Collection("BaseDatos")]
    public class ParametrosPruebas
    {
        private readonly ParametroLogicaNegocio negocio = new ParametroLogicaNegocio();

        //Como UCParametros.GuardarParametro: inserta el nuevo, actualiza el existente con el SQL dado
        private void Guardar(Parametro parametro)
        {
            // Quotes in the value are doubled because the value is spliced into an SQL string
            // literal. A null value is written as an empty string, and backslashes pass through
            // unchanged.
            if (negocio.Existe(parametro))
                new UtilidadesLogicaNegocios().ActualizarCampo("Parametro", "Valor= '" + (parametro.Valor ?? "").Replace("'", "''") + "'", "IdParametro = " + parametro.IdParametro);
            else
                negocio.Insertar(parametro);
        }

        [Fact]
        public void UnParametroSeGuardaDosVeces()
        {
            Guardar(new Parametro { IdParametro = 9, Valor = "1" });
            Assert.True(negocio.Existe(new Parametro { IdParametro = 9 }));

            // The first save inserted id 9, so this one takes the update path and the read back
            // must show "0".
            Guardar(new Parametro { IdParametro = 9, Valor = "0" });

            Assert.Equal("0", negocio.ObtenerTodos().Find(p => p.IdParametro == 9).Valor);

            //La impresora compartida (parámetro 2) se guarda tal como se escribe
            Guardar(new Parametro { IdParametro = 2, Valor = @"\\CAJA1\EPSON TM-T20" });
            // Saving the same path a second time goes through the update path, which must keep the
            // backslashes intact.
            Guardar(new Parametro { IdParametro = 2, Valor = @"\\CAJA1\EPSON TM-T20" });

            Assert.Equal(@"\\CAJA1\EPSON TM-T20", negocio.ObtenerTodos().Find(p => p.IdParametro == 2).Valor);
        }
    }
}
