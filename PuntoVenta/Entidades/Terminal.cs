using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Terminal (punto de venta) donde se abre una caja. Estado true es activa.
    /// </summary>
    public class Terminal : EntidadBase, IDataErrorInfo
    {
        public int? IdTerminal { get; set; }
        public string Nombre { get => Obtener<string>(); set => Asignar(value); }
        public bool? Estado { get => Obtener<bool?>(); set => Asignar(value); }

        string IDataErrorInfo.Error => null;
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "Nombre", "Estado");
    }
}
