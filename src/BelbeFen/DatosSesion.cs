using System.Windows.Controls;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen
{
    /// <summary>
    /// Datos de la sesion del usuario, compartidos por todas las pantallas.
    /// </summary>
    public class DatosSesion
    {
        /// <summary>Contenedor principal donde se muestran las pantallas.</summary>
        public Canvas ContenedorPrincipal { get; set; }

        /// <summary>Usuario que inicio la sesion.</summary>
        public Usuario UsuarioSistema { get; set; }

        /// <summary>Accion en curso: "01" nuevo, "02" modificar.</summary>
        public string Accion { get; set; }

        /// <summary>Ultima pantalla que se registro en la sesion.</summary>
        public UserControl ControlAcual { get; set; }
    }
}
