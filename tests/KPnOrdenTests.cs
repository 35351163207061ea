using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KPnOrdenBD.Servidor;
using Xunit;

namespace KPnOrdenBD.Tests
{
    /// <summary>
    /// Drives KPnOrden as the COM client does, against the stand-in server started in-process.
    /// The tests share the stand-in's one database, so each uses its own table names.
    /// </summary>
    public class KPnOrdenTests : IDisposable
    {
        /// <summary>
        /// The text the tests expect inside a COMException when a call reaches a restarted server
        /// and is not repeated.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado";

        /// <summary>
        /// Chosen once per instance; Reiniciar reopens the host on this same port, so the address
        /// given to Set_Appserver stays valid.
        /// </summary>
        private readonly string g_puerto;
        private ServiceHost g_host;
        private readonly KPnOrden g_orden = new KPnOrden();

        public KPnOrdenTests()
        {
            // Binding to port 0 lets the operating system pick a free port; the listener is
            // stopped before the host opens the same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            g_puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            g_host = KPnOrdenWCF.Iniciar(g_puerto);
            g_orden.Set_Appserver("localhost", g_puerto);
        }

        public void Dispose()
        {
            // Only the host is closed; the static SQLite connection keeps every table and row, so
            // later tests see them.
            g_host.Close();
        }

        private void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, g_orden.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        private object[] Sql(params object[] pDataIN)
        {
            object datos;
            string error;
            // Asserting 0 makes a failed statement fail the test here; the rows come back as an
            // object[] whose elements are object[] rows.
            Assert.Equal(0, g_orden.EjecutarSQL(pDataIN, out datos, out error));
            return (object[])datos;
        }

        /// <summary>
        /// Close, not Abort: under Mono an aborted host may restart accepting on its stopped
        /// listener and end the process.
        /// </summary>
        private void Reiniciar()
        {
            g_host.Close();
            g_host = KPnOrdenWCF.Iniciar(g_puerto);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioORechazo()
        {
            object datos;
            string error;
            Assert.Equal(0, g_orden.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal(1, g_orden.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario requerido", error);
            // A sign-in that times out after a restart is a failure, not a success.
            Reiniciar();
            Assert.Equal(1, g_orden.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        [Fact]
        public void EjecutarSQL_CreaInsertaYLee()
        {
            Ingresar();
            Sql("create table T_SQL (codigo, nombre)");
            Sql("insert into T_SQL values (?, ?), (?, ?)", 1, "Pedro", 2, "Lucía");
            object[] filas = Sql("select codigo, nombre from T_SQL order by codigo");
            // SQLite hands back integers as Int64, so the expected values are 1L and 2L, not int.
            Assert.Equal(new object[] { 1L, "Pedro" }, (object[])filas[0]);
            Assert.Equal(new object[] { 2L, "Lucía" }, (object[])filas[1]);
        }

        [Fact]
        public void AS_GetRecords_LeeLaTablaDelProveedor()
        {
            Ingresar();
            Sql("create table T_LEER (nombre)");
            Sql("insert into T_LEER values ('Pedro'), ('Lucía')");
            int recs;
            object param = DBNull.Value;
            object dueno = null;
            string xml = (string)g_orden.AS_GetRecords("T_LEER", -1, out recs, 0, null, ref param, ref dueno);
            Assert.Equal(2, recs);
            Assert.Contains("<nombre>Lucía</nombre>", xml);
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertaElPaquete()
        {
            Ingresar();
            Sql("create table T_ORIGEN (nombre)");
            Sql("create table T_DESTINO (nombre)");
            Sql("insert into T_ORIGEN values ('Pedro'), ('Lucía')");
            int recs, errores;
            object param = DBNull.Value;
            object dueno = null;
            object paquete = g_orden.AS_GetRecords("T_ORIGEN", -1, out recs, 0, null, ref param, ref dueno);
            Assert.Equal(DBNull.Value, g_orden.AS_ApplyUpdates("T_DESTINO", paquete, 0, out errores, ref dueno));
            Assert.Equal(0, errores);
            Assert.Equal(2, Sql("select * from T_DESTINO").Length);
            // After a timeout the delta is not sent again: the service may already have applied it.
            Reiniciar();
            Assert.Contains(Inactividad, Assert.Throws<COMException>(() => g_orden.AS_ApplyUpdates("T_DESTINO", paquete, 0, out errores, ref dueno)).Message);
            // Still two rows, so the packet was not applied a second time.
            Assert.Equal(2, Sql("select * from T_DESTINO").Length);
        }

        [Fact]
        public void Proveedores_ParametrosPedidosYEjecucion()
        {
            Ingresar();
            object param = null;
            object dueno = null;
            g_orden.AS_Execute("", "create table T_EJECUTAR (codigo, ruta)", ref param, ref dueno);
            // The names come from sqlite_master and so include the tables of every earlier test,
            // hence Contains rather than Equal.
            Assert.Contains("T_EJECUTAR", ((string)g_orden.AS_GetProviderNames()).Split(','));
            // Column names are read from a select on the table, so they come back even though the
            // table has no rows.
            Assert.Equal("codigo,ruta", g_orden.AS_GetParams("T_EJECUTAR", ref dueno));
            Assert.Equal("", g_orden.AS_DataRequest("T_EJECUTAR", DBNull.Value));
            Assert.Equal("fila", g_orden.AS_RowRequest("T_EJECUTAR", "fila", 0, ref dueno));
        }

        [Fact]
        public void Generic_DevuelveLoEnviado()
        {
            Ingresar();
            object datos;
            // Generic returns the element count, here 2, and sends the same elements back.
            Assert.Equal(2, g_orden.Generic(new object[] { "a", 1 }, out datos));
            Assert.Equal(new object[] { "a", 1 }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaActual()
        {
            Ingresar();
            Assert.InRange(g_orden.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            Ingresar();
            Sql("insert into PROGRAMAS values (?, ?)", "P_RUTA", "/programas/ruta");
            object rutas;
            g_orden.BuscarPathProgramaArreglo(new object[] { "P_RUTA", "P_NINGUNO" }, "", "", "", out rutas);
            // A code with no row in PROGRAMAS gives an empty string in its slot.
            Assert.Equal(new object[] { "/programas/ruta", "" }, (object[])rutas);
        }

        [Fact]
        public void GenerarRMT_InsertaLosDatos()
        {
            Ingresar();
            int id = g_orden.GenerarRMT(new object[] { "a", "b" });
            Assert.Equal("a,b", ((object[])Sql("select datos from RMT where rowid = ?", id)[0])[0]);
        }

        [Fact]
        public void ActualizarSalidas_GuardaProgramaUsuarioYEmpresa()
        {
            Ingresar();
            // The first element becomes the session's company, which ActualizarSalidas stores next
            // to the program and the session user.
            g_orden.AsignaEmpresa(new object[] { "E_SALIDA" });
            g_orden.ActualizarSalidas("P_SALIDA");
            // Filtered by company because SALIDAS is shared by every test.
            object[] filas = Sql("select programa, usuario, empresa from SALIDAS where empresa = ?", "E_SALIDA");
            Assert.Equal(new object[] { "P_SALIDA", "ana", "E_SALIDA" }, (object[])filas[0]);
        }

        [Fact]
        public void Reconexion_RepiteElIngresoYLaLlamada()
        {
            Ingresar();
            Sql("create table T_RECONEXION (nombre)");
            Reiniciar();
            int recs;
            object param = DBNull.Value;
            object dueno = null;
            // After the first restart this call is expected to succeed, with no assertion on its
            // result.
            g_orden.AS_GetRecords("T_RECONEXION", -1, out recs, 0, null, ref param, ref dueno);
            Reiniciar();
            object datos;
            string error;
            // After the second restart the insert is expected to fail with the inactivity text
            // instead.
            Assert.Contains(Inactividad, Assert.Throws<COMException>(() => g_orden.EjecutarSQL(new object[] { "insert into T_RECONEXION values ('Pedro')" }, out datos, out error)).Message);
            // The table stays empty, so the insert was not run; that this Sql call succeeds shows
            // that the client can call again afterwards.
            Assert.Empty(Sql("select * from T_RECONEXION"));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Disposing a client that never had Set_Appserver called must not throw.
            new KPnOrden().Dispose();
            Ingresar();
            g_orden.Dispose();
            // After Dispose a call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => g_orden.BuscarFechaServidor());
        }

        [Fact]
        public void FaultException_LlegaComoCOMExceptionConSuTexto()
        {
            object param = null;
            object dueno = null;
            Assert.Contains("Sesión sin ingreso", Assert.Throws<COMException>(() => g_orden.BuscarFechaServidor()).Message);
            Ingresar();
            Assert.Contains("no such table", Assert.Throws<COMException>(() => g_orden.AS_Execute("", "delete from T_NINGUNA", ref param, ref dueno)).Message);
        }

        [Fact]
        public void EntradaQueNoEsArreglo_FallaSegunDondeEstaLaConversion()
        {
            Ingresar();
            object datos;
            string error;
            // A string where an array is expected: the first two calls are expected to report a
            // COMException, the last two to let the InvalidCastException through.
            Assert.Throws<COMException>(() => g_orden.ProgramLogin("ana", out datos, out error));
            Assert.Throws<COMException>(() => g_orden.EjecutarSQL("select 1", out datos, out error));
            Assert.Throws<InvalidCastException>(() => g_orden.AS_DataRequest("", "a"));
            Assert.Throws<InvalidCastException>(() => g_orden.Generic("a", out datos));
        }

        [Fact]
        public void TrasReinicio_LasLlamadasSinReconexionInformanInactividad()
        {
            object param = null;
            object dueno = null;
            object datos;
            Action[] llamadas =
            {
                () => g_orden.AS_Execute("", "select 1", ref param, ref dueno),
                () => g_orden.Generic(new object[] { "a" }, out datos),
                () => g_orden.AS_DataRequest("", new object[] { "a" })
            };
            foreach (Action llamada in llamadas)
            {
                // Each call gets a fresh sign-in and restart, so the timeout is checked for each
                // of the three operations on its own.
                Ingresar();
                Reiniciar();
                Assert.Contains(Inactividad, Assert.Throws<COMException>(llamada).Message);
                // Only the first call on a channel whose server went away times out.
                g_orden.Set_Appserver("localhost", g_puerto);
            }
        }

        [Fact]
        public void Reconexion_SinIngresoPrevio_InformaElTextoDelServidor()
        {
            // Under Mono a channel that has sent nothing hangs after a restart instead of timing out.
            Assert.Throws<COMException>(() => g_orden.BuscarFechaServidor());
            Reiniciar();
            object datos;
            string error;
            Assert.Equal("Usuario requerido", Assert.Throws<COMException>(() => g_orden.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
        }
    }
}
