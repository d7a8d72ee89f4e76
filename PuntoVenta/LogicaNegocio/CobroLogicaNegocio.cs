using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de los cobros a clientes.
    /// </summary>
    public class CobroLogicaNegocio
    {
        /// <summary>
        /// Cobros que cumplen el filtro, cada uno con su cliente, sus líneas y sus medios de pago.
        /// </summary>
        public List<Cobro> ConsultarConDetalle(Cobro cobro)
        {
            List<Cobro> lista = AccesoDatos.Consultar(cobro);
            foreach (Cobro item in lista)
            {
                item.Cliente = item.IdCliente == null ? null : AccesoDatos.Obtener(new Cliente { IdCliente = item.IdCliente });
                item.listaCobroCuentaPorCobrar = AccesoDatos.Consultar(new CobroCuentaPorCobrar { IdCobro = item.IdCobro });
                item.listaCobroMedioPago = AccesoDatos.Consultar(new CobroMedioPago { IdCobro = item.IdCobro });
            }
            return lista;
        }

        /// <summary>
        /// Registra el cobro ("01"): el encabezado, las líneas con monto cobrado, los medios de pago,
        /// y rebaja el saldo de cada cuenta por cobrar en lo cobrado; todo en una transacción.
        /// </summary>
        public void RegistrarCobro(Cobro cobro, string accion)
        {
            switch (accion)
            {
                case "01":
                    AccesoDatos.EnTransaccion(() =>
                    {
                        AccesoDatos.Insertar(cobro);
                        foreach (CobroCuentaPorCobrar linea in (cobro.listaCobroCuentaPorCobrar ?? new List<CobroCuentaPorCobrar>()).Where(l => l.MontoCobrado > 0))
                        {
                            linea.IdCobro = cobro.IdCobro;
                            AccesoDatos.Insertar(linea);
                            AccesoDatos.Ejecutar("UPDATE CuentaPorCobrar SET Saldo = Saldo - @MontoCobrado WHERE IdCuentaPorCobrar = @IdCuentaPorCobrar",
                                new { linea.MontoCobrado, linea.IdCuentaPorCobrar });
                        }
                        foreach (CobroMedioPago medioPago in cobro.listaCobroMedioPago)
                        {
                            medioPago.IdCobro = cobro.IdCobro;
                            AccesoDatos.Insertar(medioPago);
                        }
                    });
                    break;
            }
        }
    }
}
