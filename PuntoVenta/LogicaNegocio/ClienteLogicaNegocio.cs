using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de los clientes.
    /// </summary>
    public class ClienteLogicaNegocio
    {
        /// <summary>
        /// Todos los clientes.
        /// </summary>
        public List<Cliente> ObtenerTodos()
        {
            return AccesoDatos.ObtenerTodos<Cliente>();
        }

        /// <summary>
        /// Clientes que cumplen el filtro (cada valor no nulo es una condición).
        /// </summary>
        public List<Cliente> Consultar(Cliente cliente)
        {
            return AccesoDatos.Consultar(cliente);
        }

        /// <summary>
        /// Registra el cliente según la acción: "01" inserta, "02" modifica, "03" elimina.
        /// La pantalla ya entrega la identificación sin guiones.
        /// </summary>
        public void RegistrarCliente(Cliente cliente, string accion)
        {
            AccesoDatos.Registrar(cliente, accion);
        }
    }
}
