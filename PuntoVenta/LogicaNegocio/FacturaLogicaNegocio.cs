using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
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
        /// ("02"), abre la cuenta por cobrar del cliente con saldo igual al total y, como último paso,
        /// imprime el tiquete si imprimirTiquete está marcado: si la impresión falla no se guarda
        /// nada y la misma factura se puede pagar de nuevo.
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
                                new BodegaInventarioLogicaNegocio().ActualizarExistencias(1, linea.IdItem.Value, -(linea.Cantidad ?? 0));
                        }
                        foreach (FacturaMedioPago medioPago in factura.ListadoFacturaMedioPago)
                        {
                            medioPago.IdFactura = factura.IdFactura;
                            AccesoDatos.Insertar(medioPago);
                        }
                        if (factura.ModoPago == "02")
                            AccesoDatos.Insertar(new CuentaPorCobrar { IdCliente = factura.IdCliente, IdFactura = factura.IdFactura, FechaRegistro = factura.FechaRegistro, Monto = factura.Total, Saldo = factura.Total });
                        new ComprobanteElectronicoLogicaNegocio().Generar(factura, accion); //Comprobante electrónico pendiente
                        if (factura.imprimirTiquete)
                            ImprimirFactura(factura, false);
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
                            new BodegaInventarioLogicaNegocio().ActualizarExistencias(1, linea.IdItem.Value, linea.Cantidad ?? 0);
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
        /// Imprime el tiquete de la factura con sus líneas, medios de pago y cliente; reimpresion lo
        /// marca como copia. Usa los parámetros 2 (impresora: en Windows el nombre de su cola de
        /// impresión; en otro sistema un dispositivo o archivo), 4 ("1" corta el papel), 5 (saltos de
        /// línea al final), 6 (resolución de Hacienda), 7 (mensaje final), 10 ("1" montos con impuesto
        /// incluido) y 11 ("1" papel de 58 mm, 32 columnas; si no, 76 mm, 42 columnas). Los bytes van
        /// tal cual (ESC/POS, página 1252): en Windows como un documento RAW a la cola de impresión,
        /// en otro sistema escritos en el archivo o dispositivo.
        /// </summary>
        public void ImprimirFactura(Factura factura, bool reimpresion)
        {
            string parametro(int id) => AccesoDatos.Obtener(new Parametro { IdParametro = id })?.Valor;
            string impresora = parametro(2);
            if (string.IsNullOrWhiteSpace(impresora))
                throw new InvalidOperationException("No hay impresora configurada (parámetro 2).");
            int ancho = parametro(11) == "1" ? 32 : 42;
            bool montosIVI = parametro(10) == "1";
            List<FacturaMedioPago> mediosPago = factura.ListadoFacturaMedioPago != null && factura.ListadoFacturaMedioPago.Count > 0 ? factura.ListadoFacturaMedioPago
                : AccesoDatos.Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura ?? -1 });

            StringBuilder texto = new StringBuilder();
            //Texto a la izquierda y monto a la derecha en el ancho del papel
            void linea(string izquierda, string derecha = "")
            {
                izquierda = izquierda ?? "";
                int espacio = Math.Max(ancho - derecha.Length, 0);
                texto.Append(((izquierda.Length > espacio ? izquierda.Substring(0, espacio) : izquierda.PadRight(espacio)) + derecha).TrimEnd() + "\n");
            }
            string monto(decimal? valor) => (valor ?? 0).ToString("N2");
            string separador = new string('-', ancho);

            if (reimpresion)
                linea("*** REIMPRESION ***");
            linea(factura.TipoComprobanteElectronico == "01" ? "FACTURA ELECTRONICA" : "TIQUETE ELECTRONICO");
            linea("Factura: " + factura.Numero, factura.FechaRegistro?.ToString("dd/MM/yyyy HH:mm") ?? "");
            if (!string.IsNullOrWhiteSpace(factura.Cliente?.Nombre))
                linea("Cliente: " + factura.Cliente.Nombre);
            linea("Condicion: " + (factura.ModoPago == "02" ? "Credito" : "Contado"));
            linea(separador);
            foreach (FacturaItem item in factura.ListadoFacturaItem.OrderBy(x => x.NumeroLinea))
            {
                linea(item.Comentario ?? item.Item?.Nombre);
                linea("  " + (item.Cantidad ?? 0).ToString("0.###") + " x " + monto(item.PrecioSinImpuesto * (montosIVI ? 1 + (item.ImpuestoPorcentaje ?? 0) / 100 : 1))
                    + (item.DescuentoPorcentaje > 0 ? " -" + item.DescuentoPorcentaje.Value.ToString("0.##") + "%" : ""), monto(montosIVI ? item.Total : item.SubTotal));
            }
            linea(separador);
            if (factura.DescuentoMonto > 0)
                linea("Descuento", monto(factura.DescuentoMonto));
            if (!montosIVI)
            {
                linea("Subtotal", monto(factura.SubTotal));
                linea("Impuestos", monto(factura.TotalImpuestos));
            }
            linea(montosIVI ? "TOTAL IVI" : "TOTAL", monto(factura.Total));
            foreach (FacturaMedioPago medioPago in mediosPago.Where(x => x.Monto > 0))
            {
                switch (medioPago.IdMedioPago)
                {
                    case "02": linea("Tarjeta ****" + medioPago.Ultimos4Digitos, monto(medioPago.Monto)); break;
                    case "03": linea("Cheque " + medioPago.NumeroCheque, monto(medioPago.Monto)); break;
                    case "04": linea("Transferencia " + medioPago.Comprobante, monto(medioPago.Monto)); break;
                    default: linea("Efectivo", monto(medioPago.Monto)); break;
                }
            }
            if (factura.Vuelto > 0)
                linea("Vuelto", monto(factura.Vuelto));
            foreach (string mensaje in new[] { parametro(6), parametro(7) }.Where(x => !string.IsNullOrWhiteSpace(x)))
                texto.Append(mensaje + "\n");
            int.TryParse(parametro(5), out int saltos);
            texto.Append('\n', Math.Max(saltos, 0));

            List<byte> bytes = new List<byte> { 0x1B, 0x40, 0x1B, 0x74, 16 };   //ESC @ inicia, ESC t 16 página 1252
            bytes.AddRange(Encoding.GetEncoding("iso-8859-1").GetBytes(texto.ToString()));
            if (parametro(4) == "1")
                bytes.AddRange(new byte[] { 0x1D, 0x56, 0x01 });                 //GS V 1 corte parcial
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                EnviarAImpresora(impresora, bytes.ToArray());
            else
                File.WriteAllBytes(impresora, bytes.ToArray());
        }

        //Envía los bytes a la cola de impresión de Windows como un solo documento RAW (winspool)
        private static void EnviarAImpresora(string impresora, byte[] bytes)
        {
            IntPtr manejador = IntPtr.Zero;
            try
            {
                if (!OpenPrinter(impresora, out manejador, IntPtr.Zero) || StartDocPrinter(manejador, 1, new DocInfo1 { pDocName = "Tiquete", pDatatype = "RAW" }) == 0)
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "No se pudo abrir la impresora " + impresora + ".");
                bool escrito = StartPagePrinter(manejador) && WritePrinter(manejador, bytes, bytes.Length, out int escritos) && escritos == bytes.Length;
                int error = Marshal.GetLastWin32Error();
                EndPagePrinter(manejador);
                EndDocPrinter(manejador);
                if (!escrito)
                    throw new Win32Exception(error, "No se pudo escribir en la impresora " + impresora + ".");
            }
            finally
            {
                if (manejador != IntPtr.Zero)
                    ClosePrinter(manejador);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo1
        {
            public string pDocName;
            public string pOutputFile;
            public string pDatatype;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int StartDocPrinter(IntPtr hPrinter, int Level, [In] DocInfo1 pDocInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBuf, int cbBuf, out int pcWritten);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
    }
}
