using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de los proveedores.
    /// </summary>
    public class ProveedorLogicaNegocio
    {
        /// <summary>
        /// Todos los proveedores.
        /// </summary>
        public List<Proveedor> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<Proveedor>();
        }

        /// <summary>
        /// Registra el proveedor según la acción: "01" inserta, "02" modifica, "03" elimina.
        /// </summary>
        public void RegistrarProveedor(Proveedor proveedor, string accion)
        {
            AccesoDatos.Registrar(proveedor, accion);
        }
    }
}
