using System;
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

        /// <summary>
        /// Abre la caja del usuario (Login) en la terminal escogida, con su monto y observaciones:
        /// Estado "01" y la fecha de apertura de ahora.
        /// </summary>
        public void AbrirCaja(Caja caja)
        {
            caja.Estado = "01";
            caja.FechaApertura = DateTime.Now;
            AccesoDatos.Insertar(caja);
        }

        /// <summary>
        /// Cierra la caja indicada por IdCaja: Estado "02" y la fecha de cierre de ahora. Solo la
        /// puede cerrar el usuario que la abrió.
        /// </summary>
        public void CerrarCaja(Caja caja, string login)
        {
            Caja guardada = AccesoDatos.Obtener(new Caja { IdCaja = caja.IdCaja });
            if (guardada == null)
                throw new ArgumentException("La caja indicada no existe.");
            if (guardada.Login != login)
                throw new InvalidOperationException("Solo el usuario que abrió la caja la puede cerrar.");
            guardada.Estado = "02";
            guardada.FechaCierre = DateTime.Now;
            AccesoDatos.Modificar(guardada);
        }
    }
}
