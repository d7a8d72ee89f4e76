using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Datos del local.
    /// </summary>
    public class LocalLogicaNegocio
    {
        /// <summary>
        /// Obtiene el local que cumple el filtro (por IdLocal), o null si no existe.
        /// </summary>
        public Local Obtener(Local filtro)
        {
            return AccesoDatos.Obtener(filtro);
        }

        /// <summary>
        /// Inserta el local.
        /// </summary>
        public void Insertar(Local local)
        {
            AccesoDatos.Insertar(local);
        }

        /// <summary>
        /// Modifica el local.
        /// </summary>
        public void Modificar(Local local)
        {
            AccesoDatos.Modificar(local);
        }
    }
}
