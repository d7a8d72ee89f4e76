namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Cuentas por pagar. Las pantallas solo la crean (CargarInformacionCaja de los artículos y de los
    /// movimientos de inventario, que nadie llama), sin usar ningún miembro.
    /// </summary>
    public class CuentaPorPagarLogicaNegocio
    {
    }
}
