/*
 * Tests confirming supplier documents with HaciendaCRI_EnviarComprobanteElectronicoReceptor. The
 * supplier files are the signed XML of this system's own sales, made through HaciendaPruebas
 * against the local Hacienda. The constructor switches electronic emission on for each test, and
 * Dispose switches it off again so other test classes' sales make no comprobantes.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Entidades;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Confirmación de los comprobantes de un proveedor (pantalla Confirmar XML). Los archivos del
    /// proveedor son comprobantes firmados de ventas de este mismo sistema.
    /// </summary>
    [Collection("BaseDatos")]
    public class ConfirmarXMLPruebas : IDisposable
    {
        public ConfirmarXMLPruebas()
        {
            HaciendaPruebas.Preparar();
        }

        public void Dispose()
        {
            BaseDatosPruebas.LocalSinComprobantes();
        }

        //El texto del archivo del proveedor: el XML firmado del comprobante de una venta
        private static string Archivo(string tipoVenta, string tipoComprobante, bool anular = false)
        {
            // When anular is set, the sale is cancelled with "07" so its type "03" credit note
            // exists. The returned text is the signed XML of the requested type.
            Factura factura = HaciendaPruebas.Vender(tipoVenta);
            if (anular)
                new FacturaLogicaNegocio().RegistrarFactura(factura, "07");
            return HaciendaPruebas.Comprobante(factura.IdFactura + "", tipoComprobante).XML;
        }

        [Fact]
        public void FacturaDeProveedorConfirmadaYAceptada()
        {
            string texto = Archivo("01", "01");
            FacturaElectronica factura = (FacturaElectronica)new XmlSerializer(typeof(FacturaElectronica)).Deserialize(new StringReader(texto));
            // The seller name comes from local 1 as set by Preparar. Characters 4–5 of the
            // CondicionVenta name are compared with "01", and currency and totals must match the
            // 1130 sale.
            Assert.Equal(("Tienda La Prueba", "01", "CRC", 1130m, 130m), (factura.Emisor.NombreComercial, factura.CondicionVenta.ToString().Substring(4, 2),
                factura.CodigoMoneda, factura.ResumenFactura.TotalComprobante, factura.ResumenFactura.TotalImpuesto));

            // Answer "1" with id 1 creates a comprobante of type "05" keyed by the supplier
            // document's key. Consultar then sends it, and it ends in state "04" with an
            // "aceptado" message.
            new ComprobanteElectronicoLogicaNegocio().HaciendaCRI_EnviarComprobanteElectronicoReceptor(factura, "1", 1);
            HaciendaPruebas.Consultar();

            ComprobanteElectronico mensaje = HaciendaPruebas.Comprobante(factura.Clave, "05");
            Assert.Equal("04", mensaje.Estado);
            Assert.Equal("aceptado", new ComprobanteElectronicoMensajeLogicaNegocio().ConsultarConDetalle(
                new ComprobanteElectronicoMensaje { IdComprobanteElectronico = mensaje.IdComprobanteElectronico }).First().Estado);
        }

        [Fact]
        public void CadaArchivoLoLeeSoloSuClase()
        {
            // Each file is deserialized with each class. Where file and class match, the key must
            // be 50 digits. Every other pairing must throw InvalidOperationException.
            Type[] clases = { typeof(FacturaElectronica), typeof(TiqueteElectronico), typeof(NotaCreditoElectronica) };
            string[] archivos = { Archivo("01", "01"), Archivo("04", "04"), Archivo("01", "03", true) };
            for (int a = 0; a < archivos.Length; a++)
                for (int c = 0; c < clases.Length; c++)
                {
                    XmlSerializer lector = new XmlSerializer(clases[c]);
                    if (a == c)
                        Assert.Matches(@"^\d{50}$", ((DocumentoElectronico)lector.Deserialize(new StringReader(archivos[a]))).Clave);
                    else
                        Assert.Throws<InvalidOperationException>(() => lector.Deserialize(new StringReader(archivos[a])));
                }
        }

        [Fact]
        public void RechazoLlevaCodigo3()
        {
            FacturaElectronica factura = HaciendaPruebas.Leer<FacturaElectronica>(Archivo("01", "01"));

            // Answer "3" is not followed by Consultar. The comprobante is stored as type "07" with
            // state "02". Its XML carries the supplier key, code 3 and total 1130, and characters
            // 8–9 of its consecutive read "07".
            new ComprobanteElectronicoLogicaNegocio().HaciendaCRI_EnviarComprobanteElectronicoReceptor(factura, "3", 1);

            ComprobanteElectronico comprobante = HaciendaPruebas.Comprobante(factura.Clave, "07");
            MensajeReceptor mensaje = HaciendaPruebas.Leer<MensajeReceptor>(comprobante.XML);
            Assert.Equal((factura.Clave, 3, "07", 1130m), (mensaje.Clave, mensaje.Mensaje, mensaje.NumeroConsecutivoReceptor.Substring(8, 2), mensaje.TotalFactura));
            Assert.Equal("02", comprobante.Estado);
        }
    }
}
