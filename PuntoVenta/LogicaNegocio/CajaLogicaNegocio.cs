using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Cajas abiertas ("01") y cerradas ("02") por usuario y terminal.
    /// </summary>
    public class CajaLogicaNegocio
    {
        /// <summary>
        /// Consulta las cajas que cumplen el filtro (por ejemplo Login y Estado), cada una con su
        /// Terminal y su Usuario cargados.
        /// </summary>
        public List<Caja> ConsultarConDetalle(Caja filtro)
        {
            List<Caja> cajas = AccesoDatos.Consultar(filtro);
            if (cajas.Count == 0)
                return cajas;
            List<Terminal> terminales = AccesoDatos.ObtenerTodos<Terminal>();
            List<Usuario> usuarios = AccesoDatos.ObtenerTodos<Usuario>();
            foreach (Caja caja in cajas)
            {
                caja.Terminal = terminales.FirstOrDefault(t => t.IdTerminal == caja.IdTerminal);
                caja.Usuario = usuarios.FirstOrDefault(u => u.Login == caja.Login);
            }
            return cajas;
        }
    }
}
