using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Usuarios del sistema. El password llega ya encriptado desde la pantalla y se guarda tal cual.
    /// </summary>
    public class UsuarioLogicaNegocio
    {
        /// <summary>
        /// Obtiene el usuario que cumple el filtro (por Login), o null si no existe.
        /// </summary>
        public Usuario Obtener(Usuario filtro)
        {
            return AccesoDatos.Obtener(filtro);
        }

        /// <summary>
        /// Obtiene todos los usuarios.
        /// </summary>
        public List<Usuario> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<Usuario>();
        }

        /// <summary>
        /// Registra el usuario segun la accion: "01" insertar, "02" modificar, "03" eliminar.
        /// </summary>
        public void RegistrarUsuario(Usuario usuario, string accion)
        {
            AccesoDatos.Registrar(usuario, accion);
        }
    }
}
