/*
 * Covers user login data and maintenance: users are registered with an encrypted password, looked
 * up by login, and their stored password is decrypted for comparison with what was typed.
 * Encriptar and DesEncriptar must round-trip any string, and the Usuario entity itself rejects a
 * blank login or name.
 */
using System;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Comun;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Inicio de sesión (UCAutenticacion) y mantenimiento de usuarios (UCMantenimientoUsuario).
    /// </summary>
    [Collection("BaseDatos")]
    public class UsuariosPruebas
    {
        private readonly UsuarioLogicaNegocio negocio = new UsuarioLogicaNegocio();

        //Como UCMantenimientoUsuario.Guardar: el password se guarda encriptado
        private Usuario Registrar(string login, string password)
        {
            // The password is encrypted here, before the business layer sees it, so the value
            // stored is the cipher text.
            Usuario usuario = new Usuario { Login = login, Nombre = "Usuario " + login, Password = Utilidades.Encriptar(password) };
            negocio.RegistrarUsuario(usuario, "01");
            return usuario;
        }

        [Fact]
        public void IniciaSesionConUnUsuarioRegistrado()
        {
            Registrar("cajero.sesion", "clave1");

            Usuario usuario = negocio.Obtener(new Usuario { Login = "cajero.sesion" });

            Assert.Equal("Usuario cajero.sesion", usuario.Nombre);
            Assert.Equal("clave1", Utilidades.DesEncriptar(usuario.Password));
        }

        [Fact]
        public void UnUsuarioSeCreaModificaYElimina()
        {
            Registrar("cajero.crud", "uno");
            Usuario usuario = negocio.ObtenerTodos().Find(u => u.Login == "cajero.crud");
            Assert.Equal("uno", Utilidades.DesEncriptar(usuario.Password));

            usuario.Nombre = "Cajera de la tarde";
            // The new password is encrypted before saving, since RegistrarUsuario receives the
            // password exactly as it will be stored.
            usuario.Password = Utilidades.Encriptar("dos");
            negocio.RegistrarUsuario(usuario, "02");
            Usuario leido = negocio.Obtener(new Usuario { Login = "cajero.crud" });
            Assert.Equal("Cajera de la tarde", leido.Nombre);
            Assert.Equal("dos", Utilidades.DesEncriptar(leido.Password));

            negocio.RegistrarUsuario(usuario, "03");
            Assert.DoesNotContain(negocio.ObtenerTodos(), u => u.Login == "cajero.crud");
        }

        [Fact]
        public void ClaveIncorrectaYLoginDesconocidoNoEntran()
        {
            Registrar("cajero.clave", "correcta");

            Assert.NotEqual("incorrecta", Utilidades.DesEncriptar(negocio.Obtener(new Usuario { Login = "cajero.clave" }).Password));
            // This login differs from the registered one only by its missing last letter, so the
            // check fails if lookup matches by prefix instead of exactly.
            Assert.Null(negocio.Obtener(new Usuario { Login = "cajero.clav" }));
        }

        [Theory]
        [InlineData("Clave con ñ y espacios ")]
        [InlineData("")]
        public void LaClaveSeGuardaCifradaYSeRecupera(string clave)
        {
            string cifrada = Utilidades.Encriptar(clave);

            // Even the empty string must encrypt to something different from itself, and the ñ and
            // the trailing space must survive the round trip.
            Assert.NotEqual(clave, cifrada);
            Assert.Equal(clave, Utilidades.DesEncriptar(cifrada));
        }

        [Fact]
        public void LoginONombreVacioSeRechaza()
        {
            // Object initializers call the setters, so the exception is expected from the Login
            // and Nombre setters. A single space counts as blank for Nombre.
            Assert.Throws<ArgumentException>(() => new Usuario { Login = "" });
            Assert.Throws<ArgumentException>(() => new Usuario { Nombre = " " });
        }
    }
}
