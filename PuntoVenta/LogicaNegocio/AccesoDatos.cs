using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dapper;
using MySqlConnector;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Acceso a la base de datos. Las tablas llevan el nombre de la entidad y las columnas el de sus
    /// propiedades; las propiedades que no son columnas (detalles, listas) se pasan por alto.
    /// </summary>
    internal static class AccesoDatos
    {
        private const string ArchivoConexion = @"C:\MIRILIX_System\Conexion.mirilix";
        private static string cadenaConexion;
        private static readonly ConcurrentDictionary<string, HashSet<string>> columnas = new ConcurrentDictionary<string, HashSet<string>>();

        //Conexion y transaccion abiertas por EnTransaccion en el hilo actual
        [ThreadStatic] private static MySqlConnection conexionActual;
        [ThreadStatic] private static MySqlTransaction transaccionActual;

        /// <summary>
        /// Cadena de conexion; por defecto la que MainWindow escribe en Conexion.mirilix.
        /// </summary>
        public static string CadenaConexion
        {
            get { return cadenaConexion ?? (cadenaConexion = File.ReadAllText(ArchivoConexion).Trim()); }
            set { cadenaConexion = value; columnas.Clear(); }
        }

        /// <summary>
        /// Ejecuta la accion en una sola transaccion: todo se guarda o nada.
        /// </summary>
        public static void EnTransaccion(Action accion)
        {
            if (conexionActual != null)
            {
                accion();
                return;
            }
            using (MySqlConnection conexion = new MySqlConnection(CadenaConexion))
            {
                conexion.Open();
                using (MySqlTransaction transaccion = conexion.BeginTransaction())
                {
                    conexionActual = conexion;
                    transaccionActual = transaccion;
                    try
                    {
                        accion();
                        transaccion.Commit();
                    }
                    finally
                    {
                        conexionActual = null;
                        transaccionActual = null;
                    }
                }
            }
        }

        /// <summary>
        /// Consulta SQL con parametros.
        /// </summary>
        public static List<T> Consultar<T>(string sql, object parametros = null)
        {
            return Usar(c => c.Query<T>(sql, parametros, transaccionActual).ToList());
        }

        /// <summary>
        /// Ejecuta una instruccion SQL con parametros y devuelve las filas afectadas.
        /// </summary>
        public static int Ejecutar(string sql, object parametros = null)
        {
            return Usar(c => c.Execute(sql, parametros, transaccionActual));
        }

        /// <summary>
        /// Consulta por ejemplo: cada propiedad no nula del filtro es una condicion "columna = valor";
        /// las columnas nombradas en camposPrefijo comparan por el inicio del texto.
        /// </summary>
        public static List<T> Consultar<T>(T filtro, params string[] camposPrefijo)
        {
            DynamicParameters parametros = new DynamicParameters();
            List<string> condiciones = new List<string>();
            foreach (PropertyInfo propiedad in Propiedades(typeof(T)))
            {
                object valor = propiedad.GetValue(filtro);
                if (valor == null)
                    continue;
                condiciones.Add(camposPrefijo.Contains(propiedad.Name)
                    ? propiedad.Name + " LIKE CONCAT(@" + propiedad.Name + ", '%')"
                    : propiedad.Name + " = @" + propiedad.Name);
                parametros.Add(propiedad.Name, valor);
            }
            string sql = "SELECT * FROM " + typeof(T).Name;
            if (condiciones.Count > 0)
                sql += " WHERE " + string.Join(" AND ", condiciones);
            return Consultar<T>(sql, parametros);
        }

        /// <summary>
        /// Primer registro que cumple el filtro, o null.
        /// </summary>
        public static T Obtener<T>(T filtro) where T : class
        {
            return Consultar(filtro).FirstOrDefault();
        }

        /// <summary>
        /// Todos los registros de la tabla.
        /// </summary>
        public static List<T> ObtenerTodos<T>()
        {
            return Consultar<T>("SELECT * FROM " + typeof(T).Name);
        }

        /// <summary>
        /// Inserta la entidad y devuelve su id; si el id no venia, lo escribe en la entidad.
        /// </summary>
        public static int Insertar<T>(T entidad)
        {
            PropertyInfo llave = Llave(typeof(T));
            List<PropertyInfo> propiedades = Propiedades(typeof(T)).Where(p => p.GetValue(entidad) != null && !(p == llave && Convert.ToInt32(p.GetValue(entidad)) == 0)).ToList();
            string sql = "INSERT INTO " + typeof(T).Name + " (" + string.Join(", ", propiedades.Select(p => p.Name)) + ") VALUES ("
                + string.Join(", ", propiedades.Select(p => "@" + p.Name)) + "); SELECT LAST_INSERT_ID();";
            int id = Usar(c => c.ExecuteScalar<int>(sql, Parametros(entidad, propiedades), transaccionActual));
            if (llave != null && !propiedades.Contains(llave))
                llave.SetValue(entidad, id);
            return llave == null ? id : Convert.ToInt32(llave.GetValue(entidad));
        }

        /// <summary>
        /// Modifica todas las columnas de la entidad, buscada por su id.
        /// </summary>
        public static void Modificar<T>(T entidad)
        {
            PropertyInfo llave = Llave(typeof(T));
            List<PropertyInfo> propiedades = Propiedades(typeof(T)).Where(p => p != llave).ToList();
            string sql = "UPDATE " + typeof(T).Name + " SET " + string.Join(", ", propiedades.Select(p => p.Name + " = @" + p.Name))
                + " WHERE " + llave.Name + " = @" + llave.Name;
            propiedades.Add(llave);
            Ejecutar(sql, Parametros(entidad, propiedades));
        }

        /// <summary>
        /// Registra la entidad segun la accion: "01" insertar, "02" modificar, "03" eliminar.
        /// </summary>
        public static void Registrar<T>(T entidad, string accion)
        {
            switch (accion)
            {
                case "01": Insertar(entidad); break;
                case "02": Modificar(entidad); break;
                case "03": Eliminar(entidad); break;
            }
        }

        /// <summary>
        /// Elimina la entidad, buscada por su id.
        /// </summary>
        public static void Eliminar<T>(T entidad)
        {
            PropertyInfo llave = Llave(typeof(T));
            Ejecutar("DELETE FROM " + typeof(T).Name + " WHERE " + llave.Name + " = @" + llave.Name, Parametros(entidad, new List<PropertyInfo> { llave }));
        }

        private static DynamicParameters Parametros(object entidad, IEnumerable<PropertyInfo> propiedades)
        {
            DynamicParameters parametros = new DynamicParameters();
            foreach (PropertyInfo propiedad in propiedades)
                parametros.Add(propiedad.Name, propiedad.GetValue(entidad));
            return parametros;
        }

        private static PropertyInfo Llave(Type tipo)
        {
            return Propiedades(tipo).FirstOrDefault(p => p.Name == "Id" + tipo.Name);
        }

        //Propiedades de la entidad que son columnas de su tabla
        private static List<PropertyInfo> Propiedades(Type tipo)
        {
            HashSet<string> nombres = columnas.GetOrAdd(tipo.Name, tabla => new HashSet<string>(
                Consultar<string>("SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tabla", new { tabla }),
                StringComparer.OrdinalIgnoreCase));
            return tipo.GetProperties().Where(p => nombres.Contains(p.Name) && p.CanWrite && p.GetIndexParameters().Length == 0).ToList();
        }

        private static TResultado Usar<TResultado>(Func<MySqlConnection, TResultado> consulta)
        {
            if (conexionActual != null)
                return consulta(conexionActual);
            using (MySqlConnection conexion = new MySqlConnection(CadenaConexion))
            {
                conexion.Open();
                return consulta(conexion);
            }
        }
    }
}
