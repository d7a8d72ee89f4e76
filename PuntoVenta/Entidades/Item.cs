/*
 * Catalog article whose fields, all except IdItem, keep their values in EntidadBase's dictionary.
 * A price calculation that sets Costo, Utilidad or the prices on the same object therefore
 * refreshes every bound control at once. IDataErrorInfo checks the required fields one column at a
 * time.
 */
using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Artículo del catálogo con sus precios. Los cálculos de precios lo cambian en el mismo objeto,
    /// por eso avisa cada cambio a la pantalla.
    /// </summary>
    public class Item : EntidadBase, IDataErrorInfo
    {
        public int? IdItem { get; set; }
        public string Codigo { get => Obtener<string>(); set => Asignar(value); }
        public string CodigoBarras { get => Obtener<string>(); set => Asignar(value); }
        public string Nombre { get => Obtener<string>(); set => Asignar(value); }
        public string TipoArticulo { get => Obtener<string>(); set => Asignar(value); }
        public string UnidadMedida { get => Obtener<string>(); set => Asignar(value); }
        public decimal? Costo { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? Utilidad { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? ImpuestoPorcentaje { get => Obtener<decimal?>(); set => Asignar(value); }
        public bool? Exento { get => Obtener<bool?>(); set => Asignar(value); }
        public decimal? PrecioSinImpuesto { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? PrecioConImpuesto { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? CantidadMaxima { get => Obtener<decimal?>(); set => Asignar(value); }
        public decimal? CantidadMinima { get => Obtener<decimal?>(); set => Asignar(value); }
        public bool? Estado { get => Obtener<bool?>(); set => Asignar(value); }

        string IDataErrorInfo.Error => null;
        /// <summary>
        /// Seven fields are required, and the check only asks that the value print as non-blank. A
        /// null Costo fails with "Campo Requerido", while a Costo of 0 prints "0" and passes.
        /// Exento, the codes and the quantities may stay empty.
        /// </summary>
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "Nombre", "TipoArticulo", "Costo",
            "PrecioSinImpuesto", "PrecioConImpuesto", "UnidadMedida", "Estado");

        /// <summary>
        /// Combo boxes and lists show the name.
        /// </summary>
        public override string ToString() => Nombre;
    }
}
