using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Emisor de los comprobantes electronicos.
    /// </summary>
    public class EmisorFacturaElectronicaLogicaNegocio
    {
        /// <summary>
        /// Obtiene el emisor que cumple el filtro (por IdEmisorFacturaElectronica), o null si no existe.
        /// </summary>
        public EmisorFacturaElectronica Obtener(EmisorFacturaElectronica filtro)
        {
            return AccesoDatos.Obtener(filtro);
        }

        /// <summary>
        /// Inserta el emisor.
        /// </summary>
        public void Insertar(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            AccesoDatos.Insertar(emisorFacturaElectronica);
        }

        /// <summary>
        /// Modifica el emisor.
        /// </summary>
        public void Modificar(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            AccesoDatos.Modificar(emisorFacturaElectronica);
        }
    }
}
