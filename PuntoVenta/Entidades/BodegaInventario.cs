namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Existencias de un artículo en una bodega.
    /// </summary>
    public class BodegaInventario
    {
        public int? IdBodegaInventario { get; set; }
        public int? IdBodega { get; set; }
        public int? IdItem { get; set; }
        public decimal? Existencias { get; set; }

        public Item Item { get; set; }
        public Bodega Bodega { get; set; }
    }
}
