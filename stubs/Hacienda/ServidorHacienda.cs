// Stand-in for Hacienda's token service (IDP) and reception API (Recepcion v1), for tests and local runs.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// Servicio de tokens y API de recepcion de comprobantes que hacen las veces de los de Hacienda.
/// </summary>
public static class ServidorHacienda
{
    private const string NsMensajeHacienda = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.3/mensajeHacienda";

    /// <summary>
    /// Arma el servidor que escucha en url y da tokens solo al usuario, clave y client id indicados.
    /// Quien lo usa lo arranca con StartAsync o Run.
    /// </summary>
    public static WebApplication Crear(string url, string usuario, string clave, string clientId)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        WebApplication app = builder.Build();
        // token -> vencimiento; llave del comprobante -> respuesta de la consulta
        var tokens = new ConcurrentDictionary<string, DateTime>();
        var comprobantes = new ConcurrentDictionary<string, Dictionary<string, string>>();

        bool Autorizado(HttpRequest req)
        {
            string auth = req.Headers.Authorization.ToString();
            return auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                && tokens.TryGetValue(auth.Substring(7).Trim(), out DateTime vence) && vence > DateTime.UtcNow;
        }

        app.MapPost("/token", async (HttpRequest req) =>
        {
            IFormCollection form = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
            if (form["grant_type"] != "password" || form["client_id"] != clientId || form["username"] != usuario || form["password"] != clave)
                return Results.Json(new { error = "invalid_grant" }, statusCode: 401);
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            tokens[token] = DateTime.UtcNow.AddSeconds(300);
            // Only an access token is returned here, while Hacienda's token service also hands
            // back a refresh token.
            return Results.Json(new { access_token = token, expires_in = 300, token_type = "bearer" });
        });

        app.MapPost("/recepcion", async (HttpContext ctx) =>
        {
            if (!Autorizado(ctx.Request))
                return Results.Unauthorized();
            string claveDoc, fecha, tipoEmisor, cedulaEmisor, tipoReceptor, cedulaReceptor, consecutivo;
            byte[] xml;
            try
            {
                JsonNode json = await JsonNode.ParseAsync(ctx.Request.Body);
                claveDoc = (string)json["clave"];
                fecha = (string)json["fecha"];
                tipoEmisor = (string)json["emisor"]?["tipoIdentificacion"];
                cedulaEmisor = (string)json["emisor"]?["numeroIdentificacion"];
                tipoReceptor = (string)json["receptor"]?["tipoIdentificacion"];
                cedulaReceptor = (string)json["receptor"]?["numeroIdentificacion"];
                consecutivo = (string)json["consecutivoReceptor"];
                xml = Convert.FromBase64String((string)json["comprobanteXml"] ?? "");
            }
            catch (Exception)
            {
                return ErrorSolicitud(ctx, "El cuerpo no es un JSON valido o comprobanteXml no es base64");
            }
            if (string.IsNullOrEmpty(claveDoc) || string.IsNullOrEmpty(fecha) || string.IsNullOrEmpty(tipoEmisor) || string.IsNullOrEmpty(cedulaEmisor) || xml.Length == 0)
                return ErrorSolicitud(ctx, "Faltan clave, fecha, emisor o comprobanteXml");

            // El mensaje de un receptor se guarda y se consulta como clave + "-" + consecutivoReceptor.
            string llave = string.IsNullOrEmpty(consecutivo) ? claveDoc : claveDoc + "-" + consecutivo;
            XmlDocument doc = Cargar(xml);
            // The stub checks only the signature, the clave and the receiver's consecutive, and
            // fixes the final state at once; Hacienda also validates the document against its XML
            // schemas and can answer a query with an intermediate state such as procesando before
            // it accepts or rejects.
            string motivo = doc == null ? "El comprobante no es un XML valido"
                : ValidarFirma(doc)
                ?? (Valor(doc, "Clave") != claveDoc ? "La clave del comprobante no coincide con la enviada" : null)
                ?? (doc.DocumentElement.LocalName == "MensajeReceptor" && Valor(doc, "NumeroConsecutivoReceptor") != consecutivo
                    ? "El consecutivo del receptor no coincide con el del mensaje" : null);

            XElement mensaje = new XElement(XName.Get("MensajeHacienda", NsMensajeHacienda),
                Elemento("Clave", claveDoc),
                Elemento("NombreEmisor", Valor(doc, "Emisor", "Nombre")),
                Elemento("TipoIdentificacionEmisor", tipoEmisor),
                Elemento("NumeroCedulaEmisor", cedulaEmisor),
                Elemento("NombreReceptor", Valor(doc, "Receptor", "Nombre")),
                Elemento("TipoIdentificacionReceptor", tipoReceptor),
                Elemento("NumeroCedulaReceptor", cedulaReceptor),
                Elemento("Mensaje", motivo == null ? "1" : "3"),
                Elemento("DetalleMensaje", motivo ?? "Comprobante aceptado"),
                Elemento("MontoTotalImpuesto", Valor(doc, "ResumenFactura", "TotalImpuesto") ?? Valor(doc, "MontoTotalImpuesto")),
                Elemento("TotalFactura", Valor(doc, "ResumenFactura", "TotalComprobante") ?? Valor(doc, "TotalFactura")));
            string respuesta = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + mensaje.ToString(SaveOptions.DisableFormatting);

            bool nuevo = comprobantes.TryAdd(llave, new Dictionary<string, string>
            {
                ["clave"] = llave,
                ["fecha"] = fecha,
                ["ind-estado"] = motivo == null ? "aceptado" : "rechazado",
                ["respuesta-xml"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(respuesta)),
            });
            return nuevo ? Results.Accepted("/recepcion/" + llave) : ErrorSolicitud(ctx, "El comprobante ya fue recibido");
        });

        app.MapGet("/recepcion/{clave}", (HttpRequest req, string clave) =>
        {
            if (!Autorizado(req))
                return Results.Unauthorized();
            return comprobantes.TryGetValue(clave, out var estado) ? Results.Json(estado) : Results.NotFound();
        });
        return app;
    }

    /// <summary>
    /// Respuesta 400 con la causa en el encabezado X-Error-Cause, como la da Hacienda.
    /// </summary>
    private static IResult ErrorSolicitud(HttpContext ctx, string causa)
    {
        ctx.Response.Headers["X-Error-Cause"] = causa;
        return Results.BadRequest();
    }

    private static XmlDocument Cargar(byte[] xml)
    {
        try
        {
            var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            doc.Load(new MemoryStream(xml));
            return doc;
        }
        catch (XmlException)
        {
            return null;
        }
    }

    /// <summary>
    /// Devuelve null si el documento lleva una firma envuelta RSA-SHA256 que verifica con el
    /// certificado X.509 de su KeyInfo; si no, el motivo del rechazo.
    /// </summary>
    private static string ValidarFirma(XmlDocument doc)
    {
        XmlNodeList firmas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
        if (firmas.Count != 1 || firmas[0].ParentNode != doc.DocumentElement)
            return "El comprobante no lleva una firma digital envuelta";
        try
        {
            var firmado = new SignedXml(doc);
            firmado.LoadXml((XmlElement)firmas[0]);
            if (firmado.SignatureMethod != SignedXml.XmlDsigRSASHA256Url)
                return "La firma no es RSA-SHA256";
            bool envuelta = firmado.SignedInfo.References.OfType<Reference>().Any(r => r.Uri == ""
                && Enumerable.Range(0, r.TransformChain.Count).Any(i => r.TransformChain[i] is XmlDsigEnvelopedSignatureTransform));
            if (!envuelta)
                return "La firma no cubre el comprobante completo";
            X509Certificate2 certificado = firmado.KeyInfo.OfType<KeyInfoX509Data>()
                .SelectMany(d => d.Certificates.OfType<X509Certificate2>()).FirstOrDefault();
            if (certificado == null)
                return "La firma no trae el certificado X.509";
            // CheckSignature with true verifies only the signature value, not who issued the
            // certificate, so a self-signed certificate passes here, while Hacienda accepts only
            // the signing key it issues to each taxpayer through ATV.
            return firmado.CheckSignature(certificado, true) ? null : "La firma digital no es valida";
        }
        catch (Exception e)
        {
            return "La firma digital no es valida: " + e.Message;
        }
    }

    /// <summary>
    /// Texto del elemento en la ruta dada desde la raiz (por nombre local), o null.
    /// </summary>
    private static string Valor(XmlDocument doc, params string[] ruta)
    {
        XmlNode nodo = doc?.DocumentElement;
        foreach (string nombre in ruta)
            nodo = nodo?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == nombre);
        return nodo?.InnerText.Trim();
    }

    private static XElement Elemento(string nombre, string valor)
    {
        return valor == null ? null : new XElement(XName.Get(nombre, NsMensajeHacienda), valor);
    }
}
