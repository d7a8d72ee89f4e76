using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Base de las entidades que avisan a las pantallas cuando cambia un valor y validan sus campos.
    /// </summary>
    public abstract class EntidadBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> valores = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Valor guardado de la propiedad, o su valor por defecto.
        /// </summary>
        protected T Obtener<T>([CallerMemberName] string propiedad = null)
        {
            return valores.TryGetValue(propiedad, out object valor) ? (T)valor : default(T);
        }

        /// <summary>
        /// Guarda el valor de la propiedad y avisa del cambio a los controles enlazados.
        /// </summary>
        protected void Asignar<T>(T valor, [CallerMemberName] string propiedad = null)
        {
            valores[propiedad] = valor;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propiedad));
        }

        /// <summary>
        /// "Campo Requerido" si la propiedad es requerida y está vacía. Sin error devuelve null.
        /// </summary>
        protected string Validar(string propiedad, params string[] requeridos)
        {
            object valor = GetType().GetProperty(propiedad)?.GetValue(this);
            if (requeridos.Contains(propiedad) && string.IsNullOrWhiteSpace(valor?.ToString()))
                return "Campo Requerido";
            return null;
        }
    }
}
