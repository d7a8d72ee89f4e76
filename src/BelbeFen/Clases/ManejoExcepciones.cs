using System;
using System.Windows;

namespace BelbeFen.Clases
{
    /// <summary>
    /// Manejo de los errores de las pantallas.
    /// </summary>
    public static class ManejoExcepciones
    {
        /// <summary>
        /// Muestra el error al usuario; la excepcion no se relanza.
        /// </summary>
        public static void ManejoExcepcion(Exception ex)
        {
            MessageBox.Show(ex.Message, "Mensaje de error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
