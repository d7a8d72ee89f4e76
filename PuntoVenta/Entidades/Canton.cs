namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Cantón de una provincia, con el código de Hacienda.
    /// </summary>
    public class Canton
    {
        public int? IdProvincia { get; set; }
        public int? IdCanton { get; set; }
        public string Nombre { get; set; }
    }
}
