namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Token del servicio de autenticacion de Hacienda (ATV). accessToken queda vacio si se rechazan
    /// las credenciales.
    /// </summary>
    public class TokenHacienda
    {
        public string accessToken { get; private set; }

        /// <summary>
        /// Solicita el token con el usuario y la contraseña del ATV.
        /// </summary>
        public void GetTokenHacienda(string usuarioATV, string contrasennaATV)
        {
            accessToken = ServicioHacienda.Token(usuarioATV, contrasennaATV) ?? "";
        }
    }
}
