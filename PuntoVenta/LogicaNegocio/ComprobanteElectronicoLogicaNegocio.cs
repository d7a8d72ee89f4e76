using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BelbeFen.PuntoVenta.Entidades;
using Entidades;
using LogicaNegocios;
using Newtonsoft.Json.Linq;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Reglas de negocio de los comprobantes electrónicos. Estado del comprobante (y
    /// Factura.EstadoHacienda): "01" pendiente, "02" enviado, "03" rechazado, "04" aceptado.
    /// </summary>
    public class ComprobanteElectronicoLogicaNegocio
    {
        //Código de Hacienda de cada tarifa del IVA; otra tarifa va como la general (08)
        private static readonly Dictionary<decimal, string> codigosTarifa = new Dictionary<decimal, string> { [0] = "01", [1] = "02", [2] = "03", [4] = "04", [8] = "07", [13] = "08" };

        /// <summary>
        /// Comprobantes que cumplen el filtro (por ejemplo IdEmitio, el id de la factura que los
        /// originó); un filtro vacío trae todos.
        /// </summary>
        public List<ComprobanteElectronico> ConsultarConDetalle(ComprobanteElectronico comprobanteElectronico)
        {
            return AccesoDatos.Consultar(comprobanteElectronico);
        }

        /// <summary>
        /// Envía a Hacienda el mensaje del receptor ("1" aceptado, "2" aceptado parcial, "3" rechazado)
        /// sobre el comprobante recibido de un proveedor, firmado con el emisor indicado. Se guarda
        /// como comprobante de tipo "05", "06" o "07" con IdEmitio = la clave del documento del
        /// proveedor; su estado se consulta como el de los demás.
        /// </summary>
        public void HaciendaCRI_EnviarComprobanteElectronicoReceptor(DocumentoElectronico comprobante, string mensaje, int idEmisorFacturaElectronica)
        {
            EmisorFacturaElectronica emisor = AccesoDatos.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = idEmisorFacturaElectronica });
            int codigo = int.Parse(mensaje);
            string tipo = "0" + (codigo + 4);
            MensajeReceptor mensajeReceptor = new MensajeReceptor
            {
                Clave = comprobante.Clave,
                NumeroCedulaEmisor = comprobante.Emisor.Identificacion.Numero,
                FechaEmisionDoc = comprobante.FechaEmision,
                Mensaje = codigo,
                DetalleMensaje = new[] { "Aceptado", "Aceptado parcialmente", "Rechazado" }[codigo - 1],
                MontoTotalImpuesto = comprobante.ResumenFactura.TotalImpuesto,
                TotalFactura = comprobante.ResumenFactura.TotalComprobante,
                NumeroCedulaReceptor = emisor.Identificacion.Replace("-", ""),
                NumeroConsecutivoReceptor = Consecutivo(tipo, 1),
            };
            IdentificacionType receptor = new IdentificacionType { Tipo = emisor.TipoIdentificacion, Numero = mensajeReceptor.NumeroCedulaReceptor };
            Enviar(new List<ComprobanteElectronico> { Guardar(comprobante.Clave, tipo, comprobante.Clave, mensajeReceptor.NumeroConsecutivoReceptor,
                Firmar(mensajeReceptor, emisor), comprobante.Emisor.Identificacion, receptor) });
        }

        /// <summary>
        /// Crea el comprobante pendiente de una factura registrada ("01": factura "01" o tiquete "04"
        /// según TipoComprobanteElectronico, si el local emite comprobantes) o anulada ("07": la nota
        /// de crédito "03" que anula el comprobante de la factura, si lo tiene), firmado con la llave
        /// del emisor 1. Corre dentro de la transacción de FacturaLogicaNegocio.RegistrarFactura.
        /// </summary>
        internal void Generar(Factura factura, string accion)
        {
            Local local = AccesoDatos.Obtener(new Local { IdLocal = 1 });
            ComprobanteElectronico original = accion != "07" ? null : AccesoDatos.Consultar<ComprobanteElectronico>(
                "SELECT * FROM ComprobanteElectronico WHERE IdEmitio = @IdEmitio AND TipoComprobanteElectronico IN ('01', '04')", new { IdEmitio = factura.IdFactura + "" }).FirstOrDefault();
            if (accion == "07" ? original == null : local?.EmiteFacturaElectronica != true)
                return;
            string tipo = accion == "07" ? "03" : factura.TipoComprobanteElectronico == "01" ? "01" : "04";
            EmisorFacturaElectronica emisor = AccesoDatos.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
            Cliente cliente = factura.IdCliente != null ? AccesoDatos.Obtener(new Cliente { IdCliente = factura.IdCliente }) : factura.Cliente;
            DocumentoElectronico documento = tipo == "01" ? new FacturaElectronica() : tipo == "04" ? new TiqueteElectronico() : new NotaCreditoElectronica();
            documento.FechaEmision = DateTime.Now;
            documento.NumeroConsecutivo = Consecutivo(tipo, factura.Caja?.IdTerminal ?? 1);
            documento.Clave = Clave(documento.FechaEmision, emisor.Identificacion, documento.NumeroConsecutivo);
            documento.Emisor = new PersonaType
            {
                Nombre = emisor.Nombre,
                Identificacion = new IdentificacionType { Tipo = emisor.TipoIdentificacion, Numero = emisor.Identificacion.Replace("-", "") },
                NombreComercial = local?.Nombre,
                Ubicacion = new UbicacionType { Provincia = emisor.IdProvincia + "", Canton = $"{emisor.IdCanton:00}", Distrito = $"{emisor.IdDistrito:00}", OtrasSenas = emisor.OtrasSennas },
                Telefono = string.IsNullOrEmpty(emisor.Telefono) ? null : new TelefonoType { CodigoPais = "506", NumTelefono = emisor.Telefono.Replace("-", "") },
                CorreoElectronico = emisor.CorreoElectronico,
            };
            if (!string.IsNullOrEmpty(cliente?.Nombre))
                documento.Receptor = new PersonaType
                {
                    Nombre = cliente.Nombre,
                    Identificacion = string.IsNullOrEmpty(cliente.Identificacion) ? null : new IdentificacionType { Tipo = cliente.TipoIdentificacion, Numero = cliente.Identificacion.Replace("-", "") },
                    CorreoElectronico = cliente.CorreoElectronico,
                };
            documento.CondicionVenta = factura.ModoPago == "02" ? CondicionVentaTipo.Item02 : CondicionVentaTipo.Item01;
            documento.MedioPago = AccesoDatos.Consultar(new FacturaMedioPago { IdFactura = factura.IdFactura }).Where(m => m.Monto > 0).Select(m => m.IdMedioPago).Where(m => m != null).Distinct().ToList();
            documento.DetalleServicio = AccesoDatos.Consultar(new FacturaItem { IdFactura = factura.IdFactura }).OrderBy(l => l.NumeroLinea).Select((l, i) => Linea(l, i + 1)).ToList();
            documento.ResumenFactura = Resumen(documento.DetalleServicio);
            if (original != null)
                documento.InformacionReferencia = new List<InformacionReferenciaType> { new InformacionReferenciaType {
                    TipoDoc = original.TipoComprobanteElectronico, Numero = original.Clave, FechaEmision = original.FechaRegistro ?? DateTime.Now,
                    Codigo = "01", Razon = "Anulación de la factura " + factura.Numero } };
            Guardar(factura.IdFactura + "", tipo, documento.Clave, documento.NumeroConsecutivo, Firmar(documento, emisor), documento.Emisor.Identificacion, documento.Receptor?.Identificacion);
            if (tipo != "03")
                AccesoDatos.Ejecutar("UPDATE Factura SET EstadoHacienda = '01' WHERE IdFactura = @IdFactura", new { factura.IdFactura });
        }

        /// <summary>
        /// Envía a Hacienda los comprobantes pendientes (Estado "01").
        /// </summary>
        internal void EnviarPendientes()
        {
            Enviar(AccesoDatos.Consultar(new ComprobanteElectronico { Estado = "01" }));
        }

        /// <summary>
        /// Consulta en Hacienda el estado de los comprobantes enviados (Estado "02"): guarda cada
        /// respuesta como mensaje, pasa el comprobante (y su factura) a "04" aceptado o "03"
        /// rechazado y, con el parámetro 3 en "1", envía por correo el comprobante aceptado.
        /// </summary>
        internal void ConsultarPendientes()
        {
            List<ComprobanteElectronico> comprobantes = AccesoDatos.Consultar(new ComprobanteElectronico { Estado = "02" });
            if (comprobantes.Count == 0)
                return;
            string token = Token();
            foreach (ComprobanteElectronico comprobante in comprobantes)
            {
                JObject respuesta = ServicioHacienda.Consultar(EsMensajeReceptor(comprobante) ? comprobante.Clave + "-" + comprobante.NumeroConsecutivo : comprobante.Clave, token);
                if (respuesta == null)
                    continue;
                string estado = (string)respuesta["ind-estado"], xml = (string)respuesta["respuesta-xml"];
                ComprobanteElectronicoMensaje mensaje = GuardarMensaje(comprobante, estado, xml == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(xml)));
                if (estado == "aceptado" || estado == "rechazado")
                    Actualizar(comprobante, estado == "aceptado" ? "04" : "03");
                if (estado == "aceptado" && AccesoDatos.Obtener(new Parametro { IdParametro = 3 })?.Valor == "1")
                    new UtilidadesLogicaNegocios().EnviarCorreo(comprobante, mensaje);
            }
        }

        //Envía cada comprobante con un token del emisor 1: el recibido queda "02" (enviado); el que Hacienda no recibe, "03" con la causa como mensaje
        private static void Enviar(List<ComprobanteElectronico> comprobantes)
        {
            if (comprobantes.Count == 0)
                return;
            string token = Token();
            foreach (ComprobanteElectronico comprobante in comprobantes)
            {
                //Se marca enviado antes de enviarlo para que otro hilo (el Sincronizador) no lo envíe también
                if (AccesoDatos.Ejecutar("UPDATE ComprobanteElectronico SET Estado = '02' WHERE IdComprobanteElectronico = @IdComprobanteElectronico AND Estado = '01'", new { comprobante.IdComprobanteElectronico }) == 0)
                    continue;
                string causa;
                try
                {
                    causa = ServicioHacienda.Enviar(Cuerpo(comprobante), token);
                }
                catch (Exception)
                {
                    Actualizar(comprobante, "01");
                    throw;
                }
                if (causa != null)
                    GuardarMensaje(comprobante, "rechazado", causa);
                Actualizar(comprobante, causa == null ? "02" : "03");
            }
        }

        //JSON de la recepción: clave, fecha, emisor, receptor (si se conoce), consecutivoReceptor (mensaje del receptor) y el XML en base64
        private static JObject Cuerpo(ComprobanteElectronico comprobante)
        {
            JObject cuerpo = new JObject
            {
                ["clave"] = comprobante.Clave,
                ["fecha"] = new DateTimeOffset(comprobante.FechaRegistro.Value).ToString("yyyy-MM-dd'T'HH:mm:sszzz"),
                ["emisor"] = new JObject { ["tipoIdentificacion"] = comprobante.TipoIdentificacionEmisor, ["numeroIdentificacion"] = comprobante.IdentificacionEmisor },
                ["comprobanteXml"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(comprobante.XML)),
            };
            if (comprobante.IdentificacionReceptor != null)
                cuerpo["receptor"] = new JObject { ["tipoIdentificacion"] = comprobante.TipoIdentificacionReceptor, ["numeroIdentificacion"] = comprobante.IdentificacionReceptor };
            if (EsMensajeReceptor(comprobante))
                cuerpo["consecutivoReceptor"] = comprobante.NumeroConsecutivo;
            return cuerpo;
        }

        //Token de Hacienda con el usuario y la contraseña del ATV del emisor 1
        private static string Token()
        {
            EmisorFacturaElectronica emisor = AccesoDatos.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
            return ServicioHacienda.Token(emisor.UsuarioATV, emisor.Contrasenna)
                ?? throw new InvalidOperationException("Datos ATV incorrectos, favor verificar el usuario y contraseña del ATV.");
        }

        //El mensaje del receptor (05 aceptado, 06 aceptado parcial, 07 rechazado) se envía y se consulta con su consecutivo
        private static bool EsMensajeReceptor(ComprobanteElectronico comprobante)
        {
            return new[] { "05", "06", "07" }.Contains(comprobante.TipoComprobanteElectronico);
        }

        //Estado del comprobante y, si es de una factura o tiquete, de su factura
        private static void Actualizar(ComprobanteElectronico comprobante, string estado)
        {
            comprobante.Estado = estado;
            AccesoDatos.Ejecutar("UPDATE ComprobanteElectronico SET Estado = @estado WHERE IdComprobanteElectronico = @IdComprobanteElectronico", new { estado, comprobante.IdComprobanteElectronico });
            if (comprobante.TipoComprobanteElectronico == "01" || comprobante.TipoComprobanteElectronico == "04")
                AccesoDatos.Ejecutar("UPDATE Factura SET EstadoHacienda = @estado WHERE IdFactura = @IdEmitio", new { estado, comprobante.IdEmitio });
        }

        private static ComprobanteElectronicoMensaje GuardarMensaje(ComprobanteElectronico comprobante, string estado, string respuesta)
        {
            ComprobanteElectronicoMensaje mensaje = new ComprobanteElectronicoMensaje { IdComprobanteElectronico = comprobante.IdComprobanteElectronico, FechaRegistro = DateTime.Now, Estado = estado, RespuestaXML = respuesta };
            AccesoDatos.Insertar(mensaje);
            return mensaje;
        }

        //Guarda el comprobante firmado como pendiente ("01")
        private static ComprobanteElectronico Guardar(string idEmitio, string tipo, string clave, string consecutivo, string xml, IdentificacionType emisor, IdentificacionType receptor)
        {
            ComprobanteElectronico comprobante = new ComprobanteElectronico
            {
                IdEmitio = idEmitio, TipoComprobanteElectronico = tipo, Clave = clave, NumeroConsecutivo = consecutivo, FechaRegistro = DateTime.Now,
                TipoIdentificacionEmisor = emisor.Tipo, IdentificacionEmisor = emisor.Numero, TipoIdentificacionReceptor = receptor?.Tipo, IdentificacionReceptor = receptor?.Numero,
                XML = xml, Estado = "01",
            };
            AccesoDatos.Insertar(comprobante);
            return comprobante;
        }

        //Sucursal (parámetro 1) en 3 dígitos, terminal en 5, tipo de documento en 2 y el siguiente número en 10 para esa combinación
        private static string Consecutivo(string tipo, int terminal)
        {
            int.TryParse(AccesoDatos.Obtener(new Parametro { IdParametro = 1 })?.Valor, out int sucursal);
            string prefijo = Math.Max(sucursal, 1).ToString("D3") + terminal.ToString("D5") + tipo;
            long numero = AccesoDatos.Consultar<long>("SELECT COALESCE(MAX(CAST(SUBSTRING(NumeroConsecutivo, 11) AS SIGNED)), 0) + 1 FROM ComprobanteElectronico WHERE NumeroConsecutivo LIKE CONCAT(@prefijo, '%')",
                new { prefijo }).First();
            return prefijo + numero.ToString("D10");
        }

        //506, fecha ddMMyy, identificación del emisor en 12 dígitos, consecutivo, situación 1 (normal) y código de seguridad de 8 dígitos
        private static string Clave(DateTime fecha, string identificacion, string consecutivo)
        {
            string seguridad = (BitConverter.ToUInt32(Guid.NewGuid().ToByteArray(), 0) % 100000000).ToString("D8");
            return "506" + fecha.ToString("ddMMyy") + identificacion.Replace("-", "").PadLeft(12, '0') + consecutivo + "1" + seguridad;
        }

        private static LineaDetalleType Linea(FacturaItem linea, int numero)
        {
            Item item = linea.IdItem == null ? null : AccesoDatos.Obtener(new Item { IdItem = linea.IdItem });
            decimal cantidad = linea.Cantidad ?? 0, precio = linea.PrecioSinImpuesto ?? 0, tarifa = linea.ImpuestoPorcentaje ?? 0, impuesto = Math.Round(linea.TotalImpuestos ?? 0, 5);
            return new LineaDetalleType
            {
                NumeroLinea = numero,
                CodigoComercial = item == null ? null : new List<CodigoType> { new CodigoType { Tipo = "04", Codigo = item.Codigo } },
                Cantidad = cantidad,
                UnidadMedida = item?.UnidadMedida ?? "Unid",
                Detalle = linea.Comentario ?? item?.Nombre,
                PrecioUnitario = precio,
                MontoTotal = Math.Round(precio * cantidad, 5),
                Descuento = (linea.DescuentoMonto ?? 0) == 0 ? null : new List<DescuentoType> { new DescuentoType { MontoDescuento = Math.Round(linea.DescuentoMonto.Value, 5), NaturalezaDescuento = "Descuento" } },
                SubTotal = Math.Round(linea.SubTotal ?? 0, 5),
                Impuesto = tarifa == 0 ? null : new List<ImpuestoType> { new ImpuestoType { Codigo = "01", CodigoTarifa = codigosTarifa.TryGetValue(tarifa, out string codigo) ? codigo : "08", Tarifa = tarifa, Monto = impuesto } },
                ImpuestoNeto = impuesto,
                MontoTotalLinea = Math.Round(linea.Total ?? 0, 5),
            };
        }

        //Totales del documento (todo como mercancías, en colones)
        private static ResumenFacturaType Resumen(List<LineaDetalleType> lineas)
        {
            decimal gravado = lineas.Where(l => l.Impuesto != null).Sum(l => l.MontoTotal), exento = lineas.Where(l => l.Impuesto == null).Sum(l => l.MontoTotal);
            decimal descuentos = lineas.Sum(l => l.Descuento?.Sum(d => d.MontoDescuento) ?? 0), impuesto = lineas.Sum(l => l.ImpuestoNeto);
            return new ResumenFacturaType
            {
                CodigoTipoMoneda = new CodigoMonedaType { CodigoMoneda = "CRC", TipoCambio = 1 },
                TotalMercanciasGravadas = gravado, TotalMercanciasExentas = exento, TotalGravado = gravado, TotalExento = exento, TotalVenta = gravado + exento,
                TotalDescuentos = descuentos, TotalVentaNeta = gravado + exento - descuentos, TotalImpuesto = impuesto, TotalComprobante = gravado + exento - descuentos + impuesto,
            };
        }

        //XML del documento firmado con la llave del emisor (.p12 con su PIN): firma envuelta RSA-SHA256 con el certificado en KeyInfo
        private static string Firmar(object documento, EmisorFacturaElectronica emisor)
        {
            XmlSerializerNamespaces espacios = new XmlSerializerNamespaces();
            espacios.Add("", "");
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            using (XmlWriter escritor = xml.CreateNavigator().AppendChild())
                new XmlSerializer(documento.GetType()).Serialize(escritor, documento, espacios);
            using (X509Certificate2 certificado = new X509Certificate2(emisor.LlaveCriptograficaATV, emisor.PIN))
            {
                SignedXml firmado = new SignedXml(xml) { SigningKey = certificado.GetRSAPrivateKey() };
                firmado.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
                Reference referencia = new Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
                referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                firmado.AddReference(referencia);
                firmado.KeyInfo = new KeyInfo();
                firmado.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
                firmado.ComputeSignature();
                xml.DocumentElement.AppendChild(xml.ImportNode(firmado.GetXml(), true));
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml.OuterXml;
        }
    }
}
