namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Parámetro del sistema (1 al 12, ver UCParametros); los sí/no se guardan como "1"/"0".
    /// </summary>
    public class Parametro
    {
        public int? IdParametro { get; set; }
        public string Valor { get; set; }
    }
}
