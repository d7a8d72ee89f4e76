using System;
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de las facturas de venta.
    /// </summary>
    public class FacturaLogicaNegocio
    {
        /// <summary>
        /// Registra la factura. "01": la guarda con el siguiente número, sus líneas y sus medios de
        /// pago, rebaja las existencias de la bodega 1 por cada línea de catálogo y, si es a crédito
        /// ("02"), abre la cuenta por cobrar del cliente con saldo igual al total.
        /// "07": la anula (Estado "03"), devuelve las existencias y cierra la cuenta por cobrar.
        /// Todo en una transacción.
        /// </summary>
        public void RegistrarFactura(Factura factura, string accion)
        {
            switch (accion)
            {
                case "01":
                    AccesoDatos.EnTransaccion(() =>
                    {
                        factura.Numero = AccesoDatos.Consultar<int>("SELECT COALESCE(MAX(Numero), 0) + 1 FROM Factura FOR UPDATE").First();
                        AccesoDatos.Insertar(factura);
                        foreach (FacturaItem linea in factura.ListadoFacturaItem)
                        {
                            linea.IdFactura = factura.IdFactura;
                            AccesoDatos.Insertar(linea);
                            if (linea.IdItem != null)
                                ActualizarExistencias(linea.IdItem.Value, -(linea.Cantidad ?? 0));
                        }
                        foreach (FacturaMedioPago medioPago in factura.ListadoFacturaMedioPago)
                        {
                            medioPago.IdFactura = factura.IdFactura;
                            AccesoDatos.Insertar(medioPago);
                        }
                        if (factura.ModoPago == "02")
                            AccesoDatos.Insertar(new CuentaPorCobrar { IdCliente = factura.IdCliente, IdFactura = factura.IdFactura, FechaRegistro = factura.FechaRegistro, Monto = factura.Total, Saldo = factura.Total });
                        new ComprobanteElectronicoLogicaNegocio().Generar(factura, accion); //Comprobante electrónico pendiente
                    });
                    break;
                case "07":
                    AccesoDatos.EnTransaccion(() =>
                    {
                        //Solo se anula una vez: una factura ya anulada no devuelve existencias de nuevo
                        if (AccesoDatos.Ejecutar("UPDATE Factura SET Estado = '03' WHERE IdFactura = @IdFactura AND Estado <> '03'", new { factura.IdFactura }) == 0)
                            return;
                        factura.Estado = "03";
                        foreach (FacturaItem linea in AccesoDatos.Consultar(new FacturaItem { IdFactura = factura.IdFactura }).Where(l => l.IdItem != null))
                            ActualizarExistencias(linea.IdItem.Value, linea.Cantidad ?? 0);
                        AccesoDatos.Ejecutar("UPDATE CuentaPorCobrar SET Saldo = 0 WHERE IdFactura = @IdFactura", new { factura.IdFactura });
                        new ComprobanteElectronicoLogicaNegocio().Generar(factura, accion); //Nota de crédito que anula su comprobante
                    });
                    break;
            }
        }

        /// <summary>
        /// Todas las facturas, cada una con su cliente (sin sus líneas).
        /// </summary>
        public List<Factura> ObtenerTodos()
        {
            List<Factura> facturas = AccesoDatos.ObtenerTodos<Factura>();
            Dictionary<int?, Cliente> clientes = AccesoDatos.ObtenerTodos<Cliente>().ToDictionary(c => c.IdCliente);
            foreach (Factura factura in facturas)
                factura.Cliente = factura.IdCliente != null && clientes.TryGetValue(factura.IdCliente, out Cliente cliente) ? cliente : null;
            return facturas;
        }

        /// <summary>
        /// Imprime el tiquete de la factura con sus líneas; reimpresion marca una copia.
        /// </summary>
        public void ImprimirFactura(Factura factura, bool reimpresion)
        {
            throw new NotImplementedException("Issue 6: impresión del tiquete de la factura.");
        }

        //Suma la cantidad (negativa para restar) a las existencias del ítem en la bodega 1; crea la fila si falta
        private static void ActualizarExistencias(int idItem, decimal cantidad)
        {
            AccesoDatos.Ejecutar("INSERT INTO BodegaInventario (IdBodega, IdItem, Existencias) VALUES (1, @idItem, @cantidad)"
                + " ON DUPLICATE KEY UPDATE Existencias = COALESCE(Existencias, 0) + @cantidad", new { idItem, cantidad });
        }
    }
}
