/*
 * Tests customer maintenance in ClienteLogicaNegocio against the shared test database.
 * RegistrarCliente is called with "01", "02" and "03" to create, edit and delete one customer.
 * Consultar is called with an Estado filter to list only active customers.
 */
using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    [Collection("BaseDatos")]
    public class ClientesPruebas
    {
        private readonly ClienteLogicaNegocio logica = new ClienteLogicaNegocio();

        //Cliente como lo arma UCMantenimientoCliente al guardar: identificación sin guiones
        private static Cliente NuevoCliente(bool estado) => new Cliente
        {
            Estado = estado, Credito = false, TipoIdentificacion = "01", Identificacion = "123456789",
            Nombre = "Cliente " + Guid.NewGuid().ToString("N"), Telefono = "", CorreoElectronico = "c@correo.cr",
            IdProvincia = 1, IdCanton = 1, IdDistrito = 1, OtrasSennas = "Frente al parque"
        };

        [Fact]
        public void ClienteSeCreaModificaYElimina()
        {
            Cliente cliente = NuevoCliente(true);
            logica.RegistrarCliente(cliente, "01");
            // The GUID in each customer's name makes it unique, so Single finds exactly this row
            // among all stored customers.
            Cliente guardado = logica.ObtenerTodos().Single(c => c.Nombre == cliente.Nombre);
            Assert.Equal("123456789", guardado.Identificacion);
            Assert.Equal(1, guardado.IdDistrito);
            Assert.Equal("Frente al parque", guardado.OtrasSennas);

            guardado.Nombre += " editado";
            guardado.Credito = true;
            // Passing the loaded customer back with "02" edits the same row, matched by IdCliente,
            // and the new credit flag is read back.
            logica.RegistrarCliente(guardado, "02");
            Assert.True(logica.ObtenerTodos().Single(c => c.IdCliente == guardado.IdCliente).Credito);

            // After "03" the customer no longer appears in ObtenerTodos.
            logica.RegistrarCliente(guardado, "03");
            Assert.DoesNotContain(logica.ObtenerTodos(), c => c.IdCliente == guardado.IdCliente);
        }

        [Fact]
        public void LaFacturaSoloListaClientesActivos()
        {
            Cliente activo = NuevoCliente(true), inactivo = NuevoCliente(false);
            logica.RegistrarCliente(activo, "01");
            logica.RegistrarCliente(inactivo, "01");
            // Filtering with Estado true must return the active customer and leave out the
            // inactive one, both created just above.
            var lista = logica.Consultar(new Cliente { Estado = true });
            Assert.Contains(lista, c => c.IdCliente == activo.IdCliente);
            Assert.DoesNotContain(lista, c => c.IdCliente == inactivo.IdCliente);
        }
    }
}
