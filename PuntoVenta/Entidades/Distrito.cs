namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Distrito de un cantón, con el código de Hacienda.
    /// </summary>
    public class Distrito
    {
        public int? IdProvincia { get; set; }
        public int? IdCanton { get; set; }
        public int? IdDistrito { get; set; }
        public string Nombre { get; set; }
    }
}
