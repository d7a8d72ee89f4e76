using System;

namespace BelbeFen.PuntoVenta.Entidades
{
    /// <summary>
    /// Usuario del sistema. El login y el nombre no pueden quedar vacíos; el password se guarda
    /// encriptado.
    /// </summary>
    public class Usuario
    {
        private string login;
        private string nombre;

        public int? IdUsuario { get; set; }

        public string Login
        {
            get => login;
            set => login = string.IsNullOrWhiteSpace(value) ? throw new ArgumentException("El login es requerido.") : value;
        }

        public string Nombre
        {
            get => nombre;
            set => nombre = string.IsNullOrWhiteSpace(value) ? throw new ArgumentException("El nombre es requerido.") : value;
        }

        public string Password { get; set; }

        //Caja abierta por el usuario en la sesión
        public Caja Caja { get; set; }
    }
}
