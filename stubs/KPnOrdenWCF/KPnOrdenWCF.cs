// Stand-in for the application server behind ServiceReference.IKPnOrdenWCF, which can't be had
// here. It answers every operation from what was sent and from one SQLite database in memory.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Threading;
using KPnOrdenBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KPnOrdenBD.Servidor
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KPnOrdenWCF : IKPnOrdenWCF
    {
        private static readonly SqliteConnection g_conexion = CrearBase();

        private string g_usuario;
        private object g_empresa;

        /// <summary>
        /// Listens on net.tcp://localhost:{pStPuerto}/IKPnOrdenWCF, the address that ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Iniciar(string pStPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(KPnOrdenWCF));
            host.AddServiceEndpoint(typeof(IKPnOrdenWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + pStPuerto + "/IKPnOrdenWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Iniciar(args[0]);
            Console.WriteLine("Servidor escuchando en net.tcp://localhost:" + args[0] + "/IKPnOrdenWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private static SqliteConnection CrearBase()
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            using (SqliteCommand comando = new SqliteCommand("create table SALIDAS (programa, usuario, empresa); "
                + "create table PROGRAMAS (codigo, ruta); create table RMT (datos)", conexion))
            {
                comando.ExecuteNonQuery();
            }
            return conexion;
        }

        private void VerificarIngreso()
        {
            if (g_usuario == null)
            {
                throw new FaultException("Sesión sin ingreso");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            g_usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { g_usuario };
            pStError = "";
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarIngreso();
            List<object> filas = new List<object>();
            try
            {
                lock (g_conexion)
                {
                    using (SqliteCommand comando = new SqliteCommand((string)pDataIN[0], g_conexion))
                    {
                        for (int i = 1; i < pDataIN.Length; i++)
                        {
                            comando.Parameters.Add(new SqliteParameter { Value = pDataIN[i] });
                        }
                        using (SqliteDataReader lector = comando.ExecuteReader())
                        {
                            while (lector.Read())
                            {
                                object[] fila = new object[lector.FieldCount];
                                for (int i = 0; i < fila.Length; i++)
                                {
                                    fila[i] = lector.IsDBNull(i) ? null : lector.GetValue(i);
                                }
                                filas.Add(fila);
                            }
                        }
                    }
                }
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
            pDataOUT = filas.ToArray();
            pStError = "";
            return 0;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            VerificarIngreso();
            DataTable tabla = new DataTable(ProviderName);
            lock (g_conexion)
            {
                using (SqliteCommand comando = new SqliteCommand(CommandText == "" ? "select * from " + ProviderName : CommandText, g_conexion))
                using (SqliteDataReader lector = comando.ExecuteReader())
                {
                    tabla.Load(lector);
                }
            }
            while (Count >= 0 && tabla.Rows.Count > Count)
            {
                tabla.Rows.RemoveAt(Count);
            }
            RecsOut = tabla.Rows.Count;
            StringWriter xml = new StringWriter();
            tabla.WriteXml(xml, XmlWriteMode.WriteSchema);
            return xml.ToString();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificarIngreso();
            DataTable tabla = new DataTable();
            tabla.ReadXml(new StringReader((string)Delta));
            List<string> columnas = new List<string>();
            List<string> marcas = new List<string>();
            foreach (DataColumn columna in tabla.Columns)
            {
                columnas.Add(columna.ColumnName);
                marcas.Add("?");
            }
            string sql = "insert into " + ProviderName + " (" + string.Join(", ", columnas) + ") values (" + string.Join(", ", marcas) + ")";
            List<string> errores = new List<string>();
            foreach (DataRow fila in tabla.Rows)
            {
                List<object> datos = new List<object> { sql };
                datos.AddRange(fila.ItemArray);
                string error;
                if (EjecutarSQL(datos.ToArray(), out _, out error) == 1)
                {
                    errores.Add(error);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : string.Join(Environment.NewLine, errores);
        }

        public object AS_GetProviderNames()
        {
            object[] tablas;
            EjecutarSQL(new object[] { "select name from sqlite_master where type = 'table'" }, out tablas, out _);
            List<string> nombres = new List<string>();
            foreach (object[] fila in tablas)
            {
                nombres.Add((string)fila[0]);
            }
            return string.Join(",", nombres);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificarIngreso();
            List<string> nombres = new List<string>();
            lock (g_conexion)
            {
                using (SqliteCommand comando = new SqliteCommand("select * from " + ProviderName, g_conexion))
                using (SqliteDataReader lector = comando.ExecuteReader())
                {
                    for (int i = 0; i < lector.FieldCount; i++)
                    {
                        nombres.Add(lector.GetName(i));
                    }
                }
            }
            return string.Join(",", nombres);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificarIngreso();
            return string.Join(",", Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificarIngreso();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            string error;
            if (EjecutarSQL(new object[] { CommandText }, out _, out error) == 1)
            {
                throw new FaultException(error);
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarIngreso();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            VerificarIngreso();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarIngreso();
            g_empresa = pDataIN[0];
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            EjecutarSQL(new object[] { "insert into SALIDAS (programa, usuario, empresa) values (?, ?, ?)", pStCodProg, g_usuario, g_empresa }, out _, out _);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarIngreso();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                object[] filas;
                EjecutarSQL(new object[] { "select ruta from PROGRAMAS where codigo = ?", pArrPrograma[i] }, out filas, out _);
                pDataOUT[i] = filas.Length == 0 ? "" : ((object[])filas[0])[0];
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            object[] filas;
            EjecutarSQL(new object[] { "insert into RMT (datos) values (?); select last_insert_rowid()", string.Join(",", pDataIN) }, out filas, out _);
            return Convert.ToInt32(((object[])filas[0])[0]);
        }
    }
}
