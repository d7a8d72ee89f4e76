/*
 * Customer entity for bound screens: each field except IdCliente stores its value through
 * EntidadBase's dictionary and raises PropertyChanged when set. IDataErrorInfo lets bound controls
 * show "Campo Requerido" under empty required fields.
 */
using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Cliente; la identificación se guarda sin guiones. Estado true es activo.
    /// </summary>
    public class Cliente : EntidadBase, IDataErrorInfo
    {
        /// <summary>
        /// A plain property, so changing the id notifies no control.
        /// </summary>
        public int? IdCliente { get; set; }
        public string TipoIdentificacion { get => Obtener<string>(); set => Asignar(value); }
        public string Identificacion { get => Obtener<string>(); set => Asignar(value); }
        public string Nombre { get => Obtener<string>(); set => Asignar(value); }
        public string CorreoElectronico { get => Obtener<string>(); set => Asignar(value); }
        public string Telefono { get => Obtener<string>(); set => Asignar(value); }
        public int? IdProvincia { get => Obtener<int?>(); set => Asignar(value); }
        public int? IdCanton { get => Obtener<int?>(); set => Asignar(value); }
        public int? IdDistrito { get => Obtener<int?>(); set => Asignar(value); }
        public string OtrasSennas { get => Obtener<string>(); set => Asignar(value); }
        public bool? Credito { get => Obtener<bool?>(); set => Asignar(value); }
        public bool? Estado { get => Obtener<bool?>(); set => Asignar(value); }

        string IDataErrorInfo.Error => null;
        /// <summary>
        /// Only these four are required. A null Estado counts as empty, but false passes because it
        /// renders as "False".
        /// </summary>
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "TipoIdentificacion", "Identificacion", "Nombre", "Estado");

        /// <summary>
        /// Lists and combo boxes show the name.
        /// </summary>
        public override string ToString() => Nombre;
    }
}
