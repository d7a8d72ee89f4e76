using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Datos del local (siempre el 1) y si emite facturas electrónicas.
    /// </summary>
    public class Local : EntidadBase, IDataErrorInfo
    {
        public int? IdLocal { get; set; }
        public string Nombre { get; set; }
        public bool? EmiteFacturaElectronica { get; set; }
        public string TipoFacturacion { get; set; }

        string IDataErrorInfo.Error => null;
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "Nombre");
    }
}
