/*
 * Saves and reads back the single local and its electronic-invoicing issuer, record 1 of each, the
 * way the configuration screen does. It also checks the province, canton and district lists used
 * for the issuer's address. Guardar inserts each record when Obtener finds none and modifies it
 * otherwise. The test calls it twice, so the modify path runs whatever the database held before.
 * Dispose returns the local to the state set by BaseDatosPruebas.LocalSinComprobantes, which the
 * other classes sharing the database rely on.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Configuración del local y del emisor (UCConfigurarLocal).
    /// </summary>
    [Collection("BaseDatos")]
    public class LocalPruebas : IDisposable
    {
        private readonly LocalLogicaNegocio localNegocio = new LocalLogicaNegocio();
        private readonly EmisorFacturaElectronicaLogicaNegocio emisorNegocio = new EmisorFacturaElectronicaLogicaNegocio();

        //Como UCConfigurarLocal.Guardar: local 1 y emisor 1 se insertan si faltan y si no se modifican
        private void Guardar(Local local, EmisorFacturaElectronica emisor)
        {
            if (localNegocio.Obtener(new Local { IdLocal = 1 }) == null)
            {
                local.IdLocal = 1;
                // A newly inserted local gets an empty TipoFacturacion rather than null.
                local.TipoFacturacion = string.Empty;
                localNegocio.Insertar(local);
            }
            else
                localNegocio.Modificar(local);
            // The emisor passed in must carry IdEmisorFacturaElectronica 1; the test sets it when
            // it has to build a new one.
            if (emisorNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 }) == null)
                emisorNegocio.Insertar(emisor);
            else
                emisorNegocio.Modificar(emisor);
        }

        [Fact]
        public void LocalYEmisorSeGuardanYSeLeen()
        {
            //Como CargarLocal y CargarEmisor: lo guardado, o uno nuevo (el emisor con Id 1)
            Local local = localNegocio.Obtener(new Local { IdLocal = 1 }) ?? new Local { EmiteFacturaElectronica = false };
            EmisorFacturaElectronica emisor = emisorNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 })
                ?? new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 };
            local.Nombre = "Soda La Esquina";
            local.EmiteFacturaElectronica = true;
            emisor.TipoIdentificacion = "02";
            emisor.Identificacion = "3101123456";
            emisor.Nombre = "Soda La Esquina S.A.";
            emisor.CorreoElectronico = "facturas@laesquina.cr";
            emisor.Telefono = "2222-3333";
            emisor.IdProvincia = 3;
            emisor.IdCanton = 1;
            emisor.IdDistrito = 3;
            emisor.OtrasSennas = "Frente al parque";
            emisor.UsuarioATV = "cpj-3-101-123456@stag.comprobanteselectronicos.go.cr";
            emisor.Contrasenna = "clave ATV";
            emisor.PIN = "1234";
            // Any bytes would do here. The check is only that the key column round-trips
            // unchanged.
            emisor.LlaveCriptograficaATV = new byte[] { 48, 130, 0, 255, 1 };
            Guardar(local, emisor);

            // The second save changes one field of each record, so the comparison shows that the
            // modification was stored.
            local.Nombre = "Soda La Esquina 2";
            emisor.PIN = "4321";
            Guardar(local, emisor);

            // Strict equivalence compares every public member of both objects, so any field lost
            // on insert or update fails here.
            Assert.Equivalent(local, localNegocio.Obtener(new Local { IdLocal = 1 }), true);
            Assert.Equivalent(emisor, emisorNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 }), true);
        }

        //El local de prueba no emite comprobantes: las ventas de las demás pruebas no firman con su llave
        public void Dispose()
        {
            // xUnit creates and disposes one class instance per test, so this runs after each of
            // the two tests.
            BaseDatosPruebas.LocalSinComprobantes();
        }

        [Fact]
        public void ProvinciaCantonYDistritoEnCascada()
        {
            // The expected counts come from the seeded territory tables: 7 provinces, 8 cantons in
            // province 3, and 11 districts in its canton 1.
            Assert.Equal(7, new ProvinciaLogicaNegocio().ObtenerTodos().Count);

            List<Canton> cantones = new CantonLogicaNegocio().Consultar(new Canton { IdProvincia = 3 });
            Assert.Equal(8, cantones.Count);
            Assert.Contains(cantones, c => c.IdCanton == 1 && c.Nombre == "Cartago");

            List<Distrito> distritos = new DistritoLogicaNegocio().Consultar(new Distrito { IdProvincia = 3, IdCanton = 1 });
            Assert.Equal(11, distritos.Count);
            Assert.Contains(distritos, d => d.IdDistrito == 3 && d.Nombre == "Carmen");
        }
    }
}
