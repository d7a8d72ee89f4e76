namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Provincia de Costa Rica con el código de Hacienda.
    /// </summary>
    public class Provincia
    {
        public int? IdProvincia { get; set; }
        public string Nombre { get; set; }
    }
}
