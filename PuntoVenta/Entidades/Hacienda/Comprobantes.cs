using System.Xml.Serialization;

namespace Entidades
{
    /// <summary>
    /// Factura electronica de Hacienda (esquema v4.3).
    /// </summary>
    [XmlRoot("FacturaElectronica", Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.3/facturaElectronica")]
    public class FacturaElectronica : DocumentoElectronico
    {
    }

    /// <summary>
    /// Tiquete electronico de Hacienda (esquema v4.3).
    /// </summary>
    [XmlRoot("TiqueteElectronico", Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.3/tiqueteElectronico")]
    public class TiqueteElectronico : DocumentoElectronico
    {
    }

    /// <summary>
    /// Nota de credito electronica de Hacienda (esquema v4.3).
    /// </summary>
    [XmlRoot("NotaCreditoElectronica", Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.3/notaCreditoElectronica")]
    public class NotaCreditoElectronica : DocumentoElectronico
    {
    }

    /// <summary>
    /// Mensaje del receptor que acepta (1), acepta en parte (2) o rechaza (3) el documento de un
    /// proveedor (esquema v4.3).
    /// </summary>
    [XmlRoot("MensajeReceptor", Namespace = "https://cdn.comprobanteselectronicos.go.cr/xml-schemas/v4.3/mensajeReceptor")]
    public class MensajeReceptor
    {
        public string Clave { get; set; }
        public string NumeroCedulaEmisor { get; set; }
        public System.DateTime FechaEmisionDoc { get; set; }
        public int Mensaje { get; set; }
        public string DetalleMensaje { get; set; }
        public decimal MontoTotalImpuesto { get; set; }
        public decimal TotalFactura { get; set; }
        public string NumeroCedulaReceptor { get; set; }
        public string NumeroConsecutivoReceptor { get; set; }
    }
}
