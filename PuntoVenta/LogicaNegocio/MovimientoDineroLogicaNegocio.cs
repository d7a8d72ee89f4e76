using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Entradas y salidas de dinero de las cajas.
    /// </summary>
    public class MovimientoDineroLogicaNegocio
    {
        /// <summary>
        /// Obtiene todos los movimientos de dinero.
        /// </summary>
        public List<MovimientoDinero> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<MovimientoDinero>();
        }

        /// <summary>
        /// Registra el movimiento segun la accion: "01" insertar, "02" modificar, "03" eliminar.
        /// </summary>
        public void RegistrarMovimientoDinero(MovimientoDinero movimientoDinero, string accion)
        {
            AccesoDatos.Registrar(movimientoDinero, accion);
        }
    }
}
