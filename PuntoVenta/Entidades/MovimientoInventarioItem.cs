using System;
using System.ComponentModel;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Línea de un movimiento de inventario: la cantidad de un artículo en una bodega.
    /// </summary>
    public class MovimientoInventarioItem : EntidadBase, IDataErrorInfo
    {
        public int? IdMovimientoInventarioItem { get; set; }
        public int? IdMovimientoInventario { get; set; }
        public int? IdBodega { get => Obtener<int?>(); set => Asignar(value); }
        public int? IdItem { get; set; }
        public decimal? Cantidad { get; set; }
        public string Lote { get; set; }
        public DateTime? FechaVencimiento { get; set; }

        public Item Item { get; set; }

        string IDataErrorInfo.Error => null;
        string IDataErrorInfo.this[string propiedad] => Validar(propiedad, "IdBodega", "Cantidad");
    }
}
