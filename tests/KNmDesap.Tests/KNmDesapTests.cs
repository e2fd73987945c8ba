/*
 * Tests the KNmDesap client against the ServidorDesap server, run in the same process over
 * net.tcp. ServidorFixture opens the server once for the whole class on a free loopback port and
 * sends everything the server prints into Salida. Each test builds a client through Conectar,
 * which logs in first. It then checks the return values, or looks for the server's Log lines in
 * Salida. Reiniciar closes and reopens the host to test what the client does when its session is
 * lost. Salida and the server's static provider store are shared, so they build up across all
 * tests in the class.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using DesapServer;
using Xunit;

namespace KNmDesapBD.Tests
{
    // Abre el servidor de prueba en un puerto libre y guarda lo que imprime
    public class ServidorFixture : IDisposable
    {
        public readonly int Puerto;
        public readonly StringWriter Salida = new StringWriter();
        ServiceHost host;

        public ServidorFixture()
        {
            // Port 0 lets the operating system pick a free port. The listener is stopped straight
            // away so that the server can bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // Console.SetOut affects the whole process, so every Log line the server writes lands
            // in Salida. Synchronized is used because the service operations may write from
            // threads other than the test's own.
            Console.SetOut(TextWriter.Synchronized(Salida));
            host = ServidorDesap.Abrir(Puerto);
        }

        /// <summary>
        /// Closing the host ends every open session, so existing clients lose their channel. The
        /// server's datos and parametros dictionaries are static and keep their contents across the
        /// restart.
        /// </summary>
        public void Reiniciar()
        {
            host.Close();
            host = ServidorDesap.Abrir(Puerto);
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    public class KNmDesapTests : IClassFixture<ServidorFixture>
    {
        readonly ServidorFixture servidor;

        public KNmDesapTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Builds a new client for each call and logs in with the given user plus the fixed program
        /// "PRG". The login result is returned through the out parameters so that tests can check
        /// rejected logins.
        /// </summary>
        KNmDesap Conectar(string usuario, out int retorno, out object datosOut, out string error)
        {
            KNmDesap desap = new KNmDesap();
            desap.Set_Appserver("localhost:" + servidor.Puerto, "KNmDesap");
            retorno = desap.ProgramLogin(new object[] { usuario, "PRG" }, out datosOut, out error);
            return desap;
        }

        KNmDesap Conectar()
        {
            int retorno;
            object datosOut;
            string error;
            KNmDesap desap = Conectar("usuario", out retorno, out datosOut, out error);
            // Fails the calling test straight away if the login is not accepted.
            Assert.Equal(0, retorno);
            return desap;
        }

        [Fact]
        public void SetAppserver_ConectaConElServidor()
        {
            int retorno;
            object datosOut;
            string error;
            Conectar("conexion", out retorno, out datosOut, out error);
            // The server prints nested arrays in brackets. This log line is the only proof that
            // Set_Appserver reached the fixture's port and service name.
            Assert.Contains("ProgramLogin([conexion, PRG])", servidor.Salida.ToString());
        }

        [Fact]
        public void ProgramLogin_DevuelveLaRespuestaDelServidor()
        {
            int retorno;
            object datosOut;
            string error;
            KNmDesap desap = Conectar("usuario", out retorno, out datosOut, out error);
            Assert.Equal(0, retorno);
            // The server's Responder hands pDataIN back unchanged as pDataOUT.
            Assert.Equal(new object[] { "usuario", "PRG" }, datosOut);
            Conectar("", out retorno, out datosOut, out error);
            // Responder returns 1 when the first element is null or empty, and "" is empty.
            Assert.Equal(1, retorno);
            Assert.Equal("Usuario vacio: ingreso rechazado", error);
            // Sin conexion con el servidor el ingreso no puede darse por bueno
            servidor.Reiniciar();
            Assert.Equal(1, desap.ProgramLogin(new object[] { "usuario", "PRG" }, out datosOut, out error));
        }

        [Fact]
        public void LecturaDeProveedor_DevuelveLoQueDaElServidor()
        {
            KNmDesap desap = Conectar();
            int errores;
            object owner = "dueno";
            object parametros = new object[] { "p1" };
            desap.AS_ApplyUpdates("lectura", new object[] { "fila1", "fila2" }, 0, out errores, ref owner);
            desap.AS_Execute("lectura", "update", ref parametros, ref owner);

            int recsOut;
            object pedidos = new object[] { "a", "b" };
            // AS_ApplyUpdates stored the delta under "lectura", and AS_GetRecords returns that
            // stored object.
            Assert.Equal(new object[] { "fila1", "fila2" }, desap.AS_GetRecords("lectura", -1, out recsOut, 0, "select", ref pedidos, ref owner));
            // The server sets RecsOut to the length of Params, and pedidos has two elements.
            Assert.Equal(2, recsOut);
            // The test expects the ref argument to come back as an empty string, not as the array
            // the server received.
            Assert.Equal("", pedidos);
            // Provider names from other tests in the class stay in the static store, so the check
            // uses Contains rather than an exact match.
            Assert.Contains("lectura", ((string)desap.AS_GetProviderNames()).Split(','));
            // This is the Params array that AS_Execute stored under "lectura".
            Assert.Equal(new object[] { "p1" }, desap.AS_GetParams("lectura", ref owner));
            Assert.Equal(new object[] { "d" }, desap.AS_DataRequest("lectura", new object[] { "d" }));
            Assert.Equal(new object[] { "r" }, desap.AS_RowRequest("lectura", new object[] { "r" }, 1, ref owner));
        }

        [Fact]
        public void EscrituraDeProveedor_DevuelveDBNullYLosErrores()
        {
            KNmDesap desap = Conectar();
            int errores;
            object owner = null;
            // The server returns null here, and the client is expected to turn that into
            // DBNull.Value.
            Assert.Equal(DBNull.Value, desap.AS_ApplyUpdates("escritura", new object[] { "delta" }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void Generic_DevuelveNumeroYDatos()
        {
            object datosOut;
            Assert.Equal(2, Conectar().Generic(new object[] { "a", 1 }, out datosOut));
            Assert.Equal(new object[] { "a", 1 }, datosOut);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            // The client and the server share one machine clock, so the two times should differ
            // only by the round trip. Five seconds is the allowed margin.
            Assert.True(Math.Abs((Conectar().BuscarFechaServidor() - DateTime.Now).TotalSeconds) < 5);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Conectar().ActualizarSalidas("PRG07");
            Assert.Contains("ActualizarSalidas(PRG07)", servidor.Salida.ToString());
        }

        [Fact]
        public void AsignaEmpresa_LlegaAlServidor()
        {
            Conectar().AsignaEmpresa(new object[] { "EMP9", "Empresa" });
            Assert.Contains("AsignaEmpresa([EMP9, Empresa])", servidor.Salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            object datosOut;
            Conectar().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "ruta", "A", "u1", out datosOut);
            // The server builds each entry as pStParams + "/" + program, so "ruta" and "P1" give
            // "ruta/P1".
            Assert.Equal(new object[] { "ruta/P1", "ruta/P2" }, datosOut);
        }

        [Fact]
        public void GenerarRMT_DevuelveElNumeroDelServidor()
        {
            // GenerarRMT on the server returns the number of elements, which is 3 here.
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveNumeroDatosYError()
        {
            KNmDesap desap = Conectar();
            object datosOut;
            string error;
            Assert.Equal(0, desap.EjecutarSQL(new object[] { "select 1" }, out datosOut, out error));
            Assert.Equal(new object[] { "select 1" }, datosOut);
            // Responder treats an empty first element as an error and returns 1 with the given
            // message.
            Assert.Equal(1, desap.EjecutarSQL(new object[] { "" }, out datosOut, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void DBNullYCommandTextNulo_SeEnvianComoDiceElCodigo()
        {
            KNmDesap desap = Conectar();
            int errores;
            int recsOut;
            object owner = null;
            object parametros = DBNull.Value;
            object datosOut;
            desap.AS_ApplyUpdates("nulos", "x", 0, out errores, ref owner);
            desap.AS_GetRecords("nulos", -1, out recsOut, 0, null, ref parametros, ref owner);
            Assert.Equal(1, recsOut);
            // In this log line CommandText prints as empty, so null was sent as "". Params prints
            // as "[]", the bracketed form of a one-element array holding "", which is also why
            // RecsOut is 1. OwnerData arrives as null.
            Assert.Contains("AS_GetRecords(nulos, -1, 0, , [], null)", servidor.Salida.ToString());
            // DBNull passed as the data goes out as { "" }, and the server echoes it back.
            Assert.Equal(new object[] { "" }, desap.AS_DataRequest("nulos", DBNull.Value));
            // Generic returns the array length, so 1 shows that DBNull was sent as a one-element
            // array.
            Assert.Equal(1, desap.Generic(DBNull.Value, out datosOut));
            Assert.Equal(new object[] { "" }, datosOut);
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMException()
        {
            int recsOut;
            object owner = null;
            object parametros = new object[0];
            // The server throws a FaultException for a provider it does not know. The test expects
            // the client to raise a COMException carrying that message.
            COMException ex = Assert.Throws<COMException>(() => Conectar().AS_GetRecords("noexiste", -1, out recsOut, 0, "", ref parametros, ref owner));
            Assert.Contains("Proveedor desconocido: noexiste", ex.Message);
        }

        [Fact]
        public void Reconexion_IngresaOtraVezYRepiteLaLlamada()
        {
            KNmDesap desap = Conectar();
            object datosOut;
            string error;
            servidor.Reiniciar();
            // Only the output written after the restart is searched, so the earlier ProgramLogin
            // line of this client cannot satisfy the check.
            int desde = servidor.Salida.ToString().Length;
            Assert.Equal(0, desap.EjecutarSQL(new object[] { "select 2" }, out datosOut, out error));
            Assert.Equal(new object[] { "select 2" }, datosOut);
            // The client is expected to log in again with the stored arguments ("usuario", "PRG")
            // and then repeat the call, with the two lines printed in that order.
            Assert.Contains("ProgramLogin([usuario, PRG])" + Environment.NewLine + "EjecutarSQL([select 2])", servidor.Salida.ToString().Substring(desde));
        }

        [Fact]
        public void Reconexion_ConIngresoRechazado_LanzaCOMException()
        {
            int retorno;
            object datosOut;
            string error;
            KNmDesap desap = Conectar("", out retorno, out datosOut, out error);
            // The stored login had an empty user, so logging in again after the restart is
            // rejected. The test expects the server's error text to become the exception message
            // exactly.
            servidor.Reiniciar();
            COMException ex = Assert.Throws<COMException>(() => desap.EjecutarSQL(new object[] { "select 3" }, out datosOut, out error));
            Assert.Equal("Usuario vacio: ingreso rechazado", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmDesap desap = Conectar();
            desap.Dispose();
            // After Dispose, a call is expected to fail as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => desap.BuscarFechaServidor()).Message);
        }
    }
}
