/*
 * Runs the electronic-invoice path end to end against a local Hacienda server built by
 * ServidorHacienda, using the shared test database. HaciendaPruebas starts that server lazily and
 * points Configuracion at it. It also registers emisor 1 with a signing key made at run time and
 * records sales the way the billing screen does. Consultar then sends pending documents and
 * fetches their answers. Each test class calls Preparar in its constructor and turns emission off
 * again in Dispose. The tests check states, keys, consecutives, signed XML and the replies parsed
 * with MensajeHacienda.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Comun;
using Entidades;
using LogicaNegocios;
using Microsoft.AspNetCore.Builder;
using netDumbster.smtp;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Hacienda de prueba (stubs/Hacienda en 127.0.0.1), el local que emite comprobantes y el emisor 1
    /// con una llave .p12 creada al correr; ventas como las registra la pantalla de facturación.
    /// </summary>
    public static class HaciendaPruebas
    {
        public const string Usuario = "cpf-01-0101-0101@prueba", Clave = "clave-atv", Identificacion = "101010101";
        /// <summary>
        /// Lazy starts the shared server once, on the first use of url, and keeps it running for
        /// the rest of the process. Its handle is discarded.
        /// </summary>
        private static readonly Lazy<string> url = new Lazy<string>(() => Iniciar(out _));
        /// <summary>
        /// The key is made once per process: a 2048-bit RSA self-signed certificate, valid from a
        /// day ago to a year ahead, exported as PKCS#12.
        /// </summary>
        private static readonly Lazy<byte[]> llave = new Lazy<byte[]>(() =>
        {
            using RSA rsa = RSA.Create(2048);
            using X509Certificate2 certificado = new CertificateRequest("CN=Emisor de prueba", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            // The export password is the same value that Preparar stores as the emisor's PIN.
            return certificado.Export(X509ContentType.Pkcs12, "4321");
        });

        /// <summary>Arranca otra Hacienda de prueba en un puerto libre y devuelve su dirección.</summary>
        public static string Iniciar(out WebApplication servidor)
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once so the Hacienda server can bind that port itself.
            TcpListener oyente = new TcpListener(IPAddress.Loopback, 0);
            oyente.Start();
            string direccion = "http://127.0.0.1:" + ((IPEndPoint)oyente.LocalEndpoint).Port;
            oyente.Stop();
            servidor = ServidorHacienda.Crear(direccion, Usuario, Clave, "api-prueba");
            // The server is started synchronously, so the returned address already answers when
            // callers use it.
            servidor.StartAsync().GetAwaiter().GetResult();
            return direccion;
        }

        /// <summary>Configuración hacia la Hacienda de prueba, local que emite y emisor 1 con su llave.</summary>
        public static void Preparar()
        {
            // Reading url.Value starts the shared server on the first call. Both the token URL and
            // the reception URL point at it.
            Configuracion.Valores["HaciendaUrlToken"] = url.Value + "/token";
            Configuracion.Valores["HaciendaClientId"] = "api-prueba";
            Configuracion.Valores["HaciendaUrlRecepcion"] = url.Value;
            // REPLACE, and the DELETE before the insert, make Preparar repeatable: every test
            // leaves local 1 emitting and exactly one emisor 1.
            AccesoDatos.Ejecutar("REPLACE INTO Local (IdLocal, Nombre, EmiteFacturaElectronica) VALUES (1, 'Tienda La Prueba', 1)");
            AccesoDatos.Ejecutar("DELETE FROM EmisorFacturaElectronica WHERE IdEmisorFacturaElectronica = 1");
            AccesoDatos.Insertar(new EmisorFacturaElectronica
            {
                IdEmisorFacturaElectronica = 1, TipoIdentificacion = "01", Identificacion = Identificacion, Nombre = "Emisor de Prueba", CorreoElectronico = "emisor@prueba.cr",
                Telefono = "2222-3333", IdProvincia = 1, IdCanton = 1, IdDistrito = 1, OtrasSennas = "Frente al parque", UsuarioATV = Usuario, Contrasenna = Clave, PIN = "4321", LlaveCriptograficaATV = llave.Value,
            });
        }

        /// <summary>Venta de contado de una línea libre (2 x 500 + 13 %) en la terminal 2, como la registra la pantalla.</summary>
        public static Factura Vender(string tipoComprobante, Cliente cliente = null)
        {
            // Worked amounts: 2 × 500 = 1000 subtotal, 13 % of that is 130 tax, and the total is
            // 1130. One payment of 1130 covers it, with no change.
            Factura factura = new Factura { FechaRegistro = DateTime.Now, IdCaja = 1, Estado = "02", ModoPago = "01", TipoComprobanteElectronico = tipoComprobante, SubTotal = 1000, DescuentoMonto = 0, TotalImpuestos = 130, Total = 1130, Vuelto = 0 };
            factura.Caja = new Caja { IdCaja = 1, IdTerminal = 2 };
            if (cliente != null)
            {
                factura.IdCliente = cliente.IdCliente;
                factura.Cliente = cliente;
            }
            factura.ListadoFacturaItem.Add(new FacturaItem { NumeroLinea = 1, Comentario = "Servicio", Cantidad = 2, PrecioSinImpuesto = 500, PrecioConImpuesto = 565, DescuentoPorcentaje = 0,
                DescuentoMonto = 0, ImpuestoPorcentaje = 13, SubTotal = 1000, TotalImpuestos = 130, Total = 1130, Item = new Item { Codigo = "N/A" } });
            factura.ListadoFacturaMedioPago.Add(new FacturaMedioPago { IdMedioPago = "01", Monto = 1130 });
            // RegistrarFactura with "01" stores the sale and sets IdFactura, which callers pass as
            // IdEmitio. When local 1 emits, it also creates the sale's comprobante.
            new FacturaLogicaNegocio().RegistrarFactura(factura, "01");
            return factura;
        }

        public static ComprobanteElectronico Comprobante(string idEmitio, string tipo)
        {
            // Single throws unless exactly one comprobante of that type exists for the issuing id.
            return new ComprobanteElectronicoLogicaNegocio().ConsultarConDetalle(new ComprobanteElectronico { IdEmitio = idEmitio, TipoComprobanteElectronico = tipo }).Single();
        }

        /// <summary>El botón Consultar de la pantalla de comprobantes.</summary>
        public static void Consultar()
        {
            UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();
            // Sending comes before querying, so a document registered just now is both sent and
            // answered within one call.
            utilidades.EnviarFacturasPendientesHacienda();
            utilidades.ConsultarComprobantesPendiente();
        }

        public static T Leer<T>(string xml)
        {
            // XmlSerializer throws InvalidOperationException when the root element does not match
            // T. ConfirmarXMLPruebas relies on this.
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }
    }

    [Collection("BaseDatos")]
    public class ComprobantesElectronicosPruebas : IDisposable
    {
        public ComprobantesElectronicosPruebas()
        {
            // xUnit builds a new instance for every test, so each test starts with these settings
            // restored, including the reception URL that one test changes.
            HaciendaPruebas.Preparar();
        }

        //Las ventas de otras pruebas no crean comprobantes
        public void Dispose()
        {
            // Tests in other classes may record sales too, so emission is switched off here after
            // every test.
            BaseDatosPruebas.LocalSinComprobantes();
        }

        [Fact]
        public void VentaEnviadaYAceptadaConSuMensajeYEstado()
        {
            Factura factura = HaciendaPruebas.Vender("01");
            // Right after the sale the comprobante already exists with state "01", before anything
            // has been sent.
            Assert.Equal("01", HaciendaPruebas.Comprobante(factura.IdFactura + "", "01").Estado);

            HaciendaPruebas.Consultar();

            ComprobanteElectronico comprobante = HaciendaPruebas.Comprobante(factura.IdFactura + "", "01");
            Assert.Equal("04", comprobante.Estado);
            // After Consultar, both the comprobante and the sale's EstadoHacienda read "04", and
            // the stored message has the state "aceptado".
            Assert.Equal("04", new FacturaLogicaNegocio().ObtenerTodos().Single(f => f.IdFactura == factura.IdFactura).EstadoHacienda);
            ComprobanteElectronicoMensaje mensaje = new ComprobanteElectronicoMensajeLogicaNegocio().ConsultarConDetalle(
                new ComprobanteElectronicoMensaje { IdComprobanteElectronico = comprobante.IdComprobanteElectronico }).First();
            Assert.Equal("aceptado", mensaje.Estado);
            MensajeHacienda respuesta = HaciendaPruebas.Leer<MensajeHacienda>(mensaje.RespuestaXML);
            // The stored reply carries the same key, Mensaje 1 and the sale total of 1130.
            Assert.Equal((comprobante.Clave, 1, 1130m), (respuesta.Clave, respuesta.Mensaje, respuesta.TotalFactura));
        }

        [Fact]
        public void VentaSinFacturacionElectronicaNoCreaComprobante()
        {
            // The constructor turned emission on, and turning it off here shows that no
            // comprobante is made for the sale.
            BaseDatosPruebas.LocalSinComprobantes();
            Factura factura = HaciendaPruebas.Vender("01");
            Assert.Empty(new ComprobanteElectronicoLogicaNegocio().ConsultarConDetalle(new ComprobanteElectronico { IdEmitio = factura.IdFactura + "" }));
        }

        [Fact]
        public void TokenRechazadoConCredencialesIncorrectas()
        {
            TokenHacienda token = new TokenHacienda();
            token.GetTokenHacienda(HaciendaPruebas.Usuario, "otra-clave");
            // Wrong credentials leave accessToken as an empty string instead of throwing. The same
            // object then gets a token with the right credentials.
            Assert.Equal("", token.accessToken);
            token.GetTokenHacienda(HaciendaPruebas.Usuario, HaciendaPruebas.Clave);
            Assert.NotEmpty(token.accessToken);
        }

        [Fact]
        public async Task ConexionConHaciendaArribaYAbajo()
        {
            // This test uses its own server, so stopping it below leaves the shared one running.
            // The next test's constructor restores the URL.
            Configuracion.Valores["HaciendaUrlRecepcion"] = HaciendaPruebas.Iniciar(out WebApplication servidor);
            // HayConeccionInternet is expected to follow whether the configured reception server
            // answers: true while it runs, false once it is stopped.
            Assert.True(Utilidades.HayConeccionInternet());
            await servidor.StopAsync();
            Assert.False(Utilidades.HayConeccionInternet());
        }

        [Fact]
        public void CorreoDelComprobanteAceptadoRecibido()
        {
            using SimpleSmtpServer smtp = netDumbster.smtp.Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
            // Mail goes to a local SMTP server listening on a random loopback port.
            Configuracion.Valores["CorreoDRATATIA.Servidor"] = "127.0.0.1";
            Configuracion.Valores["CorreoDRATATIA.Puerto"] = smtp.Configuration.Port + "";
            Configuracion.Valores["CorreoDRATATIA.Remitente"] = "facturas@prueba.cr";
            // Parameter 3 is "1" only for this sale and query and is put back to "0" right
            // afterwards.
            BaseDatosPruebas.Parametro(12, "0");
            BaseDatosPruebas.Parametro(3, "1");
            // A unique address lets the assertions pick out this sale's mail among any other mail
            // that Consultar sends for pending documents.
            string correo = "cliente" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@prueba.cr";
            Cliente cliente = new Cliente { TipoIdentificacion = "01", Identificacion = "202020202", Nombre = "Cliente " + correo, CorreoElectronico = correo, Estado = true };
            AccesoDatos.Insertar(cliente);
            Factura factura = HaciendaPruebas.Vender("01", cliente);

            HaciendaPruebas.Consultar();
            BaseDatosPruebas.Parametro(3, "0");

            ComprobanteElectronico comprobante = HaciendaPruebas.Comprobante(factura.IdFactura + "", "01");
            SmtpMessage recibido = smtp.ReceivedEmail.Single(m => m.ToAddresses.Any(d => d.Address == correo));
            // The subject carries the comprobante key, and one message part is named after the key
            // with "_respuesta.xml" appended.
            Assert.Contains(comprobante.Clave, recibido.Subject);
            Assert.Contains(recibido.MessageParts, p => p.HeaderData.Contains(comprobante.Clave + "_respuesta.xml"));
            //Reenviar correo (lista de facturas) con la última respuesta; con el servidor caído falla
            ComprobanteElectronicoMensajeLogicaNegocio mensajes = new ComprobanteElectronicoMensajeLogicaNegocio();
            ComprobanteElectronicoMensaje mensaje = mensajes.Obtener(mensajes.ConsultarConDetalle(new ComprobanteElectronicoMensaje { IdComprobanteElectronico = comprobante.IdComprobanteElectronico }).First());
            // Resending the latest reply succeeds and adds a second mail to the same address. Once
            // the SMTP server is stopped, EnviarCorreo returns false instead of throwing.
            Assert.True(new UtilidadesLogicaNegocios().EnviarCorreo(comprobante, mensaje));
            Assert.Equal(2, smtp.ReceivedEmail.Count(m => m.ToAddresses.Any(d => d.Address == correo)));
            smtp.Stop();
            Assert.False(new UtilidadesLogicaNegocios().EnviarCorreo(comprobante, mensaje));
        }

        [Fact]
        public void ClaveYConsecutivoConSuFormato()
        {
            // Parameter 1 is set to "3", the type is "04" and Vender uses terminal 2. With these,
            // the consecutive is expected to be 0030000204 followed by ten digits.
            BaseDatosPruebas.Parametro(1, "3");
            ComprobanteElectronico primero = HaciendaPruebas.Comprobante(HaciendaPruebas.Vender("04").IdFactura + "", "04");
            ComprobanteElectronico segundo = HaciendaPruebas.Comprobante(HaciendaPruebas.Vender("04").IdFactura + "", "04");

            Assert.Matches(@"^0030000204\d{10}$", primero.NumeroConsecutivo);
            // The last ten digits of the consecutive grow by one from one sale to the next.
            Assert.Equal(long.Parse(primero.NumeroConsecutivo.Substring(10)) + 1, long.Parse(segundo.NumeroConsecutivo.Substring(10)));
            // Key layout, counted in digits: 3, then 6 for today's ddMMyy, 3, the 9-digit emisor
            // id, the 20-digit consecutive, 1, and a final 8. That makes 50 digits in all.
            Assert.Matches("^506" + DateTime.Now.ToString("ddMMyy") + "000" + HaciendaPruebas.Identificacion + segundo.NumeroConsecutivo + @"1\d{8}$", segundo.Clave);
            // The signed XML of a type "04" comprobante reads as a TiqueteElectronico with the
            // same key and consecutive.
            TiqueteElectronico tiquete = HaciendaPruebas.Leer<TiqueteElectronico>(segundo.XML);
            Assert.Equal((segundo.Clave, segundo.NumeroConsecutivo), (tiquete.Clave, tiquete.NumeroConsecutivo));
        }

        [Fact]
        public void DocumentoFirmadoAlteradoRechazado()
        {
            Factura factura = HaciendaPruebas.Vender("01");
            ComprobanteElectronico comprobante = HaciendaPruebas.Comprobante(factura.IdFactura + "", "01");
            // The total is changed after signing and saved with Modificar. The local Hacienda must
            // then reply with Mensaje 3 and the invalid-signature detail, leaving state "03" on
            // both the comprobante and the sale.
            comprobante.XML = Regex.Replace(comprobante.XML, "<TotalComprobante>[^<]*", "<TotalComprobante>1");
            AccesoDatos.Modificar(comprobante);

            HaciendaPruebas.Consultar();

            Assert.Equal("03", HaciendaPruebas.Comprobante(factura.IdFactura + "", "01").Estado);
            Assert.Equal("03", new FacturaLogicaNegocio().ObtenerTodos().Single(f => f.IdFactura == factura.IdFactura).EstadoHacienda);
            ComprobanteElectronicoMensaje mensaje = new ComprobanteElectronicoMensajeLogicaNegocio().ConsultarConDetalle(
                new ComprobanteElectronicoMensaje { IdComprobanteElectronico = comprobante.IdComprobanteElectronico }).First();
            MensajeHacienda respuesta = HaciendaPruebas.Leer<MensajeHacienda>(mensaje.RespuestaXML);
            Assert.Equal((3, "La firma digital no es valida"), (respuesta.Mensaje, respuesta.DetalleMensaje));
        }

        [Fact]
        public void NotaDeCreditoReferenciaLaFacturaAnulada()
        {
            Factura venta = HaciendaPruebas.Vender("01");
            //Como la lista de facturas: la factura de la lista, con la caja abierta de quien anula
            Factura factura = new FacturaLogicaNegocio().ObtenerTodos().Single(f => f.IdFactura == venta.IdFactura);
            factura.Caja = new Caja { IdCaja = 1, IdTerminal = 2 };
            // Registering the stored sale again with "07" creates a credit note of type "03" under
            // the same IdEmitio.
            new FacturaLogicaNegocio().RegistrarFactura(factura, "07");

            ComprobanteElectronico original = HaciendaPruebas.Comprobante(venta.IdFactura + "", "01");
            ComprobanteElectronico nota = HaciendaPruebas.Comprobante(venta.IdFactura + "", "03");
            // Characters 8–9 of the consecutive hold the document type, here "03".
            Assert.Equal("03", nota.NumeroConsecutivo.Substring(8, 2));
            NotaCreditoElectronica notaCredito = HaciendaPruebas.Leer<NotaCreditoElectronica>(nota.XML);
            InformacionReferenciaType referencia = Assert.Single(notaCredito.InformacionReferencia);
            // The single reference points back to the original invoice with type "01", its key and
            // code "01". The note repeats the full total of 1130.
            Assert.Equal(("01", original.Clave, "01"), (referencia.TipoDoc, referencia.Numero, referencia.Codigo));
            Assert.Equal(1130m, notaCredito.ResumenFactura.TotalComprobante);
        }
    }

    /// <summary>
    /// Respuesta de Hacienda a un documento, para leerla en las pruebas: Mensaje 1 aceptado, 3 rechazado (esquema v4.3).
    /// </summary>
    [XmlRoot("MensajeHacienda", Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.3/mensajeHacienda")]
    public class MensajeHacienda
    {
        /// <summary>
        /// Properties bind to child elements by name in the namespace above. The tests read Clave,
        /// Mensaje, DetalleMensaje and TotalFactura.
        /// </summary>
        public string Clave { get; set; }
        public string NombreEmisor { get; set; }
        public string TipoIdentificacionEmisor { get; set; }
        public string NumeroCedulaEmisor { get; set; }
        public string NombreReceptor { get; set; }
        public string TipoIdentificacionReceptor { get; set; }
        public string NumeroCedulaReceptor { get; set; }
        public int Mensaje { get; set; }
        public string DetalleMensaje { get; set; }
        public decimal MontoTotalImpuesto { get; set; }
        public decimal TotalFactura { get; set; }
    }
}
