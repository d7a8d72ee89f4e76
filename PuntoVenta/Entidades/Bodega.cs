namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Bodega de inventario; la 1 es la principal. Estado true es activa.
    /// </summary>
    public class Bodega
    {
        public int? IdBodega { get; set; }
        public string Nombre { get; set; }
        public bool? Estado { get; set; }

        public override string ToString() => Nombre;
    }
}
