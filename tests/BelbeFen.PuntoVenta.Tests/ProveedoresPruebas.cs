/*
 * Walks one supplier through creation, update and removal, telling the business layer which
 * operation to perform with the code passed alongside the entity.
 */
using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    [Collection("BaseDatos")]
    public class ProveedoresPruebas
    {
        [Fact]
        public void ProveedorSeCreaModificaYElimina()
        {
            ProveedorLogicaNegocio logica = new ProveedorLogicaNegocio();
            // A random 32-character Guid suffix keeps the name unique across runs, so Single finds
            // exactly this row. Single throws on zero or several matches.
            Proveedor proveedor = new Proveedor
            {
                Estado = true, TipoIdentificacion = "01", Identificacion = "123456789", Nombre = "Proveedor " + Guid.NewGuid().ToString("N"),
                Telefono = "", CorreoElectronico = "p@correo.cr", Observaciones = "Entrega los lunes"
            };
            logica.RegistrarProveedor(proveedor, "01");
            Proveedor guardado = logica.ObtenerTodos().Single(p => p.Nombre == proveedor.Nombre);
            Assert.Equal("123456789", guardado.Identificacion);

            guardado.Identificacion = "987654321";
            logica.RegistrarProveedor(guardado, "02");
            Assert.Equal("987654321", logica.ObtenerTodos().Single(p => p.IdProveedor == guardado.IdProveedor).Identificacion);

            // Passing the loaded entity again with "03" is expected to remove it, which is checked
            // by its id.
            logica.RegistrarProveedor(guardado, "03");
            Assert.DoesNotContain(logica.ObtenerTodos(), p => p.IdProveedor == guardado.IdProveedor);
        }
    }
}
