using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de las cuentas por cobrar.
    /// </summary>
    public class CuentaPorCobrarLogicaNegocio
    {
        /// <summary>
        /// Cuentas por cobrar que cumplen el filtro (cada valor no nulo es una condición).
        /// </summary>
        public List<CuentaPorCobrar> Consultar(CuentaPorCobrar cuentaPorCobrar)
        {
            return AccesoDatos.Consultar(cuentaPorCobrar);
        }

        /// <summary>
        /// Cuentas por cobrar que cumplen el filtro, cada una con su cliente. Cliente.Nombre del filtro
        /// compara por el inicio del nombre; nulo no filtra.
        /// </summary>
        public List<CuentaPorCobrar> ConsultarConDetalle(CuentaPorCobrar cuentaPorCobrar)
        {
            Cliente filtroCliente = cuentaPorCobrar.Cliente ?? new Cliente();
            Dictionary<int?, Cliente> clientes = AccesoDatos.Consultar(filtroCliente, "Nombre").ToDictionary(c => c.IdCliente);
            bool sinFiltro = filtroCliente.Nombre == null;
            List<CuentaPorCobrar> lista = AccesoDatos.Consultar(cuentaPorCobrar)
                .Where(c => sinFiltro || (c.IdCliente != null && clientes.ContainsKey(c.IdCliente))).ToList();
            foreach (CuentaPorCobrar cuenta in lista)
            {
                if (cuenta.IdCliente != null && clientes.TryGetValue(cuenta.IdCliente, out Cliente cliente))
                    cuenta.Cliente = cliente;
            }
            return lista;
        }
    }
}
