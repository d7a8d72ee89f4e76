using System;
using System.IO;
using BelbeFen.PuntoVenta.LogicaNegocio;
using MySqlConnector;
using Xunit;

namespace BelbeFen.PuntoVenta.Tests
{
    /// <summary>
    /// Base de datos propia de las pruebas, creada de nuevo con el mismo esquema que la del programa.
    /// </summary>
    public class BaseDatosPruebas
    {
        public BaseDatosPruebas()
        {
            string nombre = Environment.GetEnvironmentVariable("PRUEBAS_BD") ?? "MIRILIX_Pruebas";
            string servidor = "Data Source=localhost;Persist Security Info=True;User ID=sa;Password=<DB_PASSWORD>;";
            string esquema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MIRILIX_System.sql"));
            using (MySqlConnection conexion = new MySqlConnection(servidor))
            {
                conexion.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS " + nombre + "; CREATE DATABASE " + nombre
                    + " CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci; USE " + nombre + ";\n" + esquema, conexion).ExecuteNonQuery();
            }
            AccesoDatos.CadenaConexion = servidor + "Initial Catalog=" + nombre + ";";
        }

        /// <summary>Guarda el valor del parámetro.</summary>
        public static void Parametro(int id, string valor)
        {
            AccesoDatos.Ejecutar("REPLACE INTO Parametro (IdParametro, Valor) VALUES (@id, @valor)", new { id, valor });
        }

        /// <summary>El local deja de emitir comprobantes: las ventas de las demás pruebas no se firman.</summary>
        public static void LocalSinComprobantes()
        {
            AccesoDatos.Ejecutar("UPDATE Local SET EmiteFacturaElectronica = 0");
        }
    }

    [CollectionDefinition("BaseDatos")]
    public class ColeccionBaseDatos : ICollectionFixture<BaseDatosPruebas>
    {
    }
}
