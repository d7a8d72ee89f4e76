using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Emisor de los comprobantes electrónicos ante Hacienda (siempre el 1), con sus credenciales
    /// del ATV y su llave criptográfica (.p12) con el PIN.
    /// </summary>
    public class EmisorFacturaElectronica : EntidadBase, IDataErrorInfo
    {
        public int? IdEmisorFacturaElectronica { get; set; }
        public string TipoIdentificacion { get; set; }
        public string Identificacion { get; set; }
        public string Nombre { get; set; }
        public string CorreoElectronico { get; set; }
        public string Telefono { get; set; }
        public int? IdProvincia { get; set; }
        public int? IdCanton { get; set; }
        public int? IdDistrito { get; set; }
        public string OtrasSennas { get; set; }
        public string UsuarioATV { get; set; }
        public string Contrasenna { get; set; }
        public string PIN { get; set; }
        public byte[] LlaveCriptograficaATV { get; set; }

        string IDataErrorInfo.Error => null;
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "TipoIdentificacion", "Nombre", "CorreoElectronico",
            "Telefono", "IdProvincia", "IdCanton", "IdDistrito", "UsuarioATV", "Contrasenna", "PIN");
    }
}
