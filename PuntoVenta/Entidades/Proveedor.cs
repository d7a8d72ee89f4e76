/*
 * Supplier record whose text and state values go through the base class's Obtener/Asignar, with
 * binding validation passed to Validar along with "Nombre" and "Estado".
 */
using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Proveedor; la identificación se guarda sin guiones. Estado true es activo.
    /// </summary>
    public class Proveedor : EntidadBase, IDataErrorInfo
    {
        /// <summary>
        /// AccesoDatos.Llave treats "Id" plus the type name as the key, so when this is null or 0,
        /// Insertar writes the generated id back here.
        /// </summary>
        public int? IdProveedor { get; set; }
        public string TipoIdentificacion { get => Obtener<string>(); set => Asignar(value); }
        public string Identificacion { get => Obtener<string>(); set => Asignar(value); }
        public string Nombre { get => Obtener<string>(); set => Asignar(value); }
        public string Telefono { get => Obtener<string>(); set => Asignar(value); }
        public string CorreoElectronico { get => Obtener<string>(); set => Asignar(value); }
        public string Observaciones { get => Obtener<string>(); set => Asignar(value); }
        public bool? Estado { get => Obtener<bool?>(); set => Asignar(value); }

        /// <summary>
        /// Null means no object-level error is ever reported; only per-property errors come from
        /// the indexer.
        /// </summary>
        string IDataErrorInfo.Error => null;
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "Nombre", "Estado");
    }
}
