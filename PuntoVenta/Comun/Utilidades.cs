using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Comun
{
    /// <summary>
    /// Utilidades comunes del sistema.
    /// </summary>
    public static class Utilidades
    {
        //Frases de las que salen las llaves del cifrado de las claves de usuario y de la llave de activacion
        private const string FraseClaves = "MIRILIX_System.Usuarios";
        private const string FraseKey = "MIRILIX_System.KEY";

        /// <summary>
        /// Cifra un texto (las claves de los usuarios) de forma reversible.
        /// </summary>
        public static string Encriptar(string texto)
        {
            using (Aes aes = CrearAes(FraseClaves))
            using (ICryptoTransform cifrador = aes.CreateEncryptor())
            {
                byte[] datos = Encoding.UTF8.GetBytes(texto ?? string.Empty);
                return Convert.ToBase64String(cifrador.TransformFinalBlock(datos, 0, datos.Length));
            }
        }

        /// <summary>
        /// Descifra un texto cifrado con Encriptar.
        /// </summary>
        public static string DesEncriptar(string texto)
        {
            return Descifrar(texto, FraseClaves);
        }

        /// <summary>
        /// Descifra una llave de activacion; su contenido es la identificacion del emisor.
        /// </summary>
        public static string DesencriptarPorKEY(string texto)
        {
            return Descifrar(texto, FraseKey);
        }

        /// <summary>
        /// Indica si hay conexion con Hacienda: si su servidor de recepcion (Configuracion) responde.
        /// </summary>
        public static bool HayConeccionInternet()
        {
            return BelbeFen.PuntoVenta.LogicaNegocio.ServicioHacienda.HayConexion();
        }

        private static string Descifrar(string texto, string frase)
        {
            using (Aes aes = CrearAes(frase))
            using (ICryptoTransform descifrador = aes.CreateDecryptor())
            {
                byte[] datos = Convert.FromBase64String(texto ?? string.Empty);
                return Encoding.UTF8.GetString(descifrador.TransformFinalBlock(datos, 0, datos.Length));
            }
        }

        private static Aes CrearAes(string frase)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                byte[] llave = sha.ComputeHash(Encoding.UTF8.GetBytes(frase));
                byte[] vector = new byte[16];
                Array.Copy(llave, vector, 16);
                aes.Key = llave;
                aes.IV = vector;
            }
            return aes;
        }
    }
}
