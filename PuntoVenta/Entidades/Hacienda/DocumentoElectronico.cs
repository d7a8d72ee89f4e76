using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Entidades
{
    /// <summary>
    /// Contenido comun de la factura, el tiquete y la nota de credito electronicos de Hacienda
    /// (esquema v4.3). Los tipos internos no llevan espacio de nombres propio: cada documento los
    /// serializa en el espacio de nombres de su elemento raiz.
    /// </summary>
    public abstract class DocumentoElectronico
    {
        public string Clave { get; set; }
        public string CodigoActividad { get; set; }
        public string NumeroConsecutivo { get; set; }
        public DateTime FechaEmision { get; set; }
        public PersonaType Emisor { get; set; }
        public PersonaType Receptor { get; set; }
        public CondicionVentaTipo CondicionVenta { get; set; }
        public string PlazoCredito { get; set; }
        [XmlElement("MedioPago")]
        public List<string> MedioPago { get; set; }
        [XmlArrayItem("LineaDetalle")]
        public List<LineaDetalleType> DetalleServicio { get; set; }
        public ResumenFacturaType ResumenFactura { get; set; }
        [XmlElement("InformacionReferencia")]
        public List<InformacionReferenciaType> InformacionReferencia { get; set; }

        /// <summary>
        /// Moneda del resumen para mostrar; sin CodigoTipoMoneda el documento va en colones.
        /// No se serializa.
        /// </summary>
        public string CodigoMoneda
        {
            get { return ResumenFactura?.CodigoTipoMoneda?.CodigoMoneda ?? "CRC"; }
        }
    }

    /// <summary>
    /// Condicion de la venta; el texto de cada valor lleva el codigo en las posiciones 4 y 5.
    /// </summary>
    public enum CondicionVentaTipo
    {
        [XmlEnum("01")] Item01,
        [XmlEnum("02")] Item02,
        [XmlEnum("03")] Item03,
        [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05,
        [XmlEnum("06")] Item06,
        [XmlEnum("07")] Item07,
        [XmlEnum("08")] Item08,
        [XmlEnum("09")] Item09,
        [XmlEnum("10")] Item10,
        [XmlEnum("99")] Item99
    }

    /// <summary>
    /// Emisor o receptor del documento.
    /// </summary>
    public class PersonaType
    {
        public string Nombre { get; set; }
        public IdentificacionType Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public UbicacionType Ubicacion { get; set; }
        public TelefonoType Telefono { get; set; }
        public string CorreoElectronico { get; set; }
    }

    /// <summary>
    /// Tipo (01 fisica, 02 juridica, 03 DIMEX, 04 NITE) y numero de identificacion.
    /// </summary>
    public class IdentificacionType
    {
        public string Tipo { get; set; }
        public string Numero { get; set; }
    }

    /// <summary>
    /// Direccion con los codigos de Hacienda.
    /// </summary>
    public class UbicacionType
    {
        public string Provincia { get; set; }
        public string Canton { get; set; }
        public string Distrito { get; set; }
        public string OtrasSenas { get; set; }
    }

    public class TelefonoType
    {
        public string CodigoPais { get; set; }
        public string NumTelefono { get; set; }
    }

    /// <summary>
    /// Linea del detalle; Codigo es el codigo CABYS y CodigoComercial el codigo propio del articulo.
    /// </summary>
    public class LineaDetalleType
    {
        public int NumeroLinea { get; set; }
        public string Codigo { get; set; }
        [XmlElement("CodigoComercial")]
        public List<CodigoType> CodigoComercial { get; set; }
        public decimal Cantidad { get; set; }
        public string UnidadMedida { get; set; }
        public string Detalle { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal MontoTotal { get; set; }
        [XmlElement("Descuento")]
        public List<DescuentoType> Descuento { get; set; }
        public decimal SubTotal { get; set; }
        [XmlElement("Impuesto")]
        public List<ImpuestoType> Impuesto { get; set; }
        public decimal ImpuestoNeto { get; set; }
        public decimal MontoTotalLinea { get; set; }
    }

    public class CodigoType
    {
        public string Tipo { get; set; }
        public string Codigo { get; set; }
    }

    public class DescuentoType
    {
        public decimal MontoDescuento { get; set; }
        public string NaturalezaDescuento { get; set; }
    }

    /// <summary>
    /// Impuesto de la linea: Codigo 01 es el IVA y CodigoTarifa la tarifa del IVA.
    /// </summary>
    public class ImpuestoType
    {
        public string Codigo { get; set; }
        public string CodigoTarifa { get; set; }
        public decimal Tarifa { get; set; }
        public decimal Monto { get; set; }
    }

    public class CodigoMonedaType
    {
        public string CodigoMoneda { get; set; }
        public decimal TipoCambio { get; set; }
    }

    /// <summary>
    /// Totales del documento.
    /// </summary>
    public class ResumenFacturaType
    {
        public CodigoMonedaType CodigoTipoMoneda { get; set; }
        public decimal TotalServGravados { get; set; }
        public decimal TotalServExentos { get; set; }
        public decimal TotalMercanciasGravadas { get; set; }
        public decimal TotalMercanciasExentas { get; set; }
        public decimal TotalGravado { get; set; }
        public decimal TotalExento { get; set; }
        public decimal TotalVenta { get; set; }
        public decimal TotalDescuentos { get; set; }
        public decimal TotalVentaNeta { get; set; }
        public decimal TotalImpuesto { get; set; }
        public decimal TotalComprobante { get; set; }
    }

    /// <summary>
    /// Documento al que se refiere este (la nota de credito lleva la factura que anula).
    /// </summary>
    public class InformacionReferenciaType
    {
        public string TipoDoc { get; set; }
        public string Numero { get; set; }
        public DateTime FechaEmision { get; set; }
        public string Codigo { get; set; }
        public string Razon { get; set; }
    }
}
