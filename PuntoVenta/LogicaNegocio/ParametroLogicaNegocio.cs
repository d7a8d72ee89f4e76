using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Parametros del sistema (1 al 12).
    /// </summary>
    public class ParametroLogicaNegocio
    {
        /// <summary>
        /// Obtiene el parametro que cumple el filtro (por IdParametro), o null si no existe.
        /// </summary>
        public Parametro Obtener(Parametro filtro)
        {
            return AccesoDatos.Obtener(filtro);
        }

        /// <summary>
        /// Obtiene todos los parametros.
        /// </summary>
        public List<Parametro> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<Parametro>();
        }

        /// <summary>
        /// Indica si ya existe un parametro con el IdParametro dado.
        /// </summary>
        public bool Existe(Parametro parametro)
        {
            return AccesoDatos.Obtener(new Parametro { IdParametro = parametro.IdParametro }) != null;
        }

        /// <summary>
        /// Inserta el parametro.
        /// </summary>
        public void Insertar(Parametro parametro)
        {
            AccesoDatos.Insertar(parametro);
        }
    }
}
