using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Terminales (puntos de venta). El numero (IdTerminal) lo asigna la base de datos.
    /// </summary>
    public class TerminalLogicaNegocio
    {
        /// <summary>
        /// Obtiene la terminal que cumple el filtro (por IdTerminal), o null si no existe.
        /// </summary>
        public Terminal Obtener(Terminal filtro)
        {
            return AccesoDatos.Obtener(filtro);
        }

        /// <summary>
        /// Obtiene todas las terminales.
        /// </summary>
        public List<Terminal> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<Terminal>();
        }

        /// <summary>
        /// Consulta las terminales que cumplen el filtro (por ejemplo, solo las activas).
        /// </summary>
        public List<Terminal> Consultar(Terminal filtro)
        {
            return AccesoDatos.Consultar(filtro);
        }

        /// <summary>
        /// Registra la terminal segun la accion: "01" insertar, "02" modificar, "03" eliminar.
        /// </summary>
        public void RegistrarTerminal(Terminal terminal, string accion)
        {
            AccesoDatos.Registrar(terminal, accion);
        }
    }
}
