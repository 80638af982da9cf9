/*
 * Checks AppServerProxy against the stubs/AppServer process. Each test starts its own server, so
 * the rows and parameters that the stub keeps in static dictionaries always start empty. Conectar
 * only points a proxy at the server. Iniciar also logs in, because the stub faults every operation
 * other than ProgramLogin until a login succeeds. Server faults and lost servers are expected to
 * reach the caller as COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace KactusClient.Tests
{
    public class AppServerProxyTests
    {
        /// <summary>
        /// Two rows, each an object[], shared by several tests both as the Delta sent and as the
        /// rows expected back.
        /// </summary>
        private static readonly object[] Filas = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };

        private static AppServerProxy Conectar(AppServer servidor)
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver(servidor.Direccion, "KactusService");
            return proxy;
        }

        private static AppServerProxy Iniciar(AppServer servidor)
        {
            AppServerProxy proxy = Conectar(servidor);
            // Both values are non-empty, which is all the stub's login checks, so it answers 0.
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out _, out _));
            return proxy;
        }

        [Fact]
        public void ProgramLoginAceptaUsuarioYClaveYRechazaClaveVacia()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Conectar(servidor);
            // The empty password makes the stub answer 1. The same proxy then logs in on the next
            // call, so a failed login leaves the connection usable.
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "" }, out object datos, out string error));
            Assert.Equal("Usuario o clave inválidos", error);
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            // On success the stub returns just the user name as the data.
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProveedoresYParametros()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Iniciar(servidor);
            object owner = null;
            proxy.AS_ApplyUpdates("Empleados", Filas, 0, out _, ref owner);
            // The stub lists only providers that hold at least one row, so the list is empty until
            // rows are applied.
            Assert.Equal(new object[] { "Empleados" }, proxy.AS_GetProviderNames());
            object parametros = new object[] { "01", 5 };
            proxy.AS_Execute("Empleados", "UPDATE", ref parametros, ref owner);
            // The stub stores whatever AS_Execute sends under the provider name and AS_GetParams
            // hands it back.
            Assert.Equal(new object[] { "01", 5 }, proxy.AS_GetParams("Empleados", ref owner));
        }

        [Fact]
        public void AS_GetRecordsDevuelveLasFilasAplicadas()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Iniciar(servidor);
            object owner = null;
            proxy.AS_ApplyUpdates("Empleados", Filas, 0, out _, ref owner);
            object parametros = new object[] { "01" };
            // A Count of -1 makes the stub take every row, so both applied rows come back and the
            // count is 2.
            Assert.Equal(Filas, proxy.AS_GetRecords("Empleados", -1, out int cuantas, 0, null, ref parametros, ref owner));
            Assert.Equal(2, cuantas);
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // Params may also be DBNull.Value or, on the next call, a plain string. A Count of 1
            // limits the answer to the first row.
            Assert.Equal(new[] { Filas[0] }, proxy.AS_GetRecords("Empleados", 1, out cuantas, 0, "", ref parametros, ref owner));
            parametros = "01";
            proxy.AS_GetRecords("Empleados", 1, out cuantas, 0, "", ref parametros, ref owner);
            Assert.Equal(1, cuantas);
        }

        [Fact]
        public void AS_ApplyUpdatesDevuelveDBNullSinErrores()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Iniciar(servidor);
            object owner = null;
            // The stub answers null here, and the test requires the proxy to return DBNull.Value
            // in its place, with an error count of 0.
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("Empleados", Filas, 0, out int errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void AS_DataRequestYAS_RowRequest()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Iniciar(servidor);
            object owner = null;
            // The stub returns Data as received, so this checks how a DBNull.Value argument
            // travels: it must come back as {""}.
            Assert.Equal(new object[] { "" }, proxy.AS_DataRequest("Empleados", DBNull.Value));
            Assert.Equal(Filas[1], proxy.AS_RowRequest("Empleados", Filas[1], 0, ref owner));
        }

        [Fact]
        public void ServiciosKactus()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Iniciar(servidor);
            // The stub echoes the input and returns its length, here 2.
            Assert.Equal(2, proxy.Generic(new object[] { "a", 1 }, out object datos));
            Assert.Equal(new object[] { "a", 1 }, datos);
            // The stub answers with its own DateTime.Now on the same machine, so a one-minute
            // window on either side is enough.
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // These void calls pass as long as they do not throw.
            proxy.ActualizarSalidas("NMINA");
            proxy.AsignaEmpresa(new object[] { "01" });
            proxy.BuscarPathProgramaArreglo(new object[] { "NMINA" }, "", "A", "ana", out datos);
            Assert.Equal(new object[] { "NMINA" }, datos);
            Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            // A blank first element counts as an empty statement, so the stub answers 1 with its
            // error text.
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void ErrorDelServidorLlegaComoCOMException()
        {
            using AppServer servidor = new AppServer();
            using AppServerProxy proxy = Conectar(servidor);
            // The proxy never logged in, so the stub raises a fault with this text, which must
            // arrive as the COMException message.
            COMException ex = Assert.Throws<COMException>(() => proxy.Generic(new object[] { "a" }, out _));
            Assert.Equal("Debe iniciar sesión", ex.Message);
        }

        [Fact]
        public void RecuperaLaSesionExpiradaYFallaSinServidor()
        {
            // With an inactivity limit of 1 second, the server's 1000 ms receive timeout ends the
            // session during the 2.5-second sleep. The server is disposed by hand below so that
            // the last call finds no server.
            AppServer servidor = new AppServer(1);
            using AppServerProxy proxy = Iniciar(servidor);
            Thread.Sleep(2500);
            // Each new connection gets a new Servicio that is not logged in, so a result of 1 here
            // requires the proxy to open a new session and log in again.
            Assert.Equal(1, proxy.Generic(new object[] { "a" }, out _));
            servidor.Dispose();
            Assert.Throws<COMException>(() => proxy.Generic(new object[] { "a" }, out _));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            using AppServer servidor = new AppServer();
            // Not in a using block, because the test disposes the proxy itself and then expects
            // calls on it to fail with COMException.
            AppServerProxy proxy = Iniciar(servidor);
            proxy.Dispose();
            Assert.Throws<COMException>(() => proxy.Generic(new object[] { "a" }, out _));
        }
    }
}
