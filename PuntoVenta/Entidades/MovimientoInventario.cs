/*
 * Inventory movement header. Its fields are plain properties, so it takes only the required-field
 * check from EntidadBase and raises no change notices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Movimiento de inventario: TipoMovimiento "01" entrada, "02" salida; Motivo "01" ajuste,
    /// "02" compra, "03" traslado, "04" devolución.
    /// </summary>
    public class MovimientoInventario : EntidadBase, IDataErrorInfo
    {
        public int? IdMovimientoInventario { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string Login { get; set; }
        public string TipoMovimiento { get; set; }
        public string Motivo { get; set; }
        public string Justificacion { get; set; }

        /// <summary>
        /// The class does not create this list, so it is null until the caller assigns it.
        /// </summary>
        public List<MovimientoInventarioItem> listaMovimientoInventarioItems { get; set; }

        string IDataErrorInfo.Error => null;
        /// <summary>
        /// An empty string fails the same way as null.
        /// </summary>
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "TipoMovimiento", "Motivo");
    }
}
