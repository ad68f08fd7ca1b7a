namespace KBpGapLiBD.Tests
{
    #region Using

    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Threading;
    using KBpGapLiWCF;
    using Midas;
    using Xunit;

    #endregion

    /// <summary>
    /// Each test joins KBpGapLi as the example does, against the stand-in server on a free port.
    /// </summary>
    public class KBpGapLiTests : IDisposable
    {
        /// <summary>
        /// Expected ending of the COMException message when a call goes over a session the server
        /// has dropped and the client does not retry it.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly Server server;
        private readonly KBpGapLi gap;
        private readonly IAppServer provider;
        /// <summary>
        /// Shared out and ref targets for the calls; owner is never assigned, so it stays null.
        /// </summary>
        private object data, owner;
        private string error;
        private int count;

        /// <summary>
        /// The server listens before Set_Appserver is called. The constructor does not log in,
        /// which lets ServerFaults_ReachCallerAsCOMException call an operation with no session.
        /// </summary>
        public KBpGapLiTests()
        {
            int port = FreePort();
            server = new Server(port);
            server.Start();
            gap = (KBpGapLi)Activator.CreateInstance("KBpGapLiBD", "KBpGapLiBD.KBpGapLi").Unwrap();
            provider = gap;
            gap.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            gap.Dispose();
            server.Stop();
        }

        /// <summary>
        /// Binding port 0 makes the operating system choose an unused port; the probe then releases
        /// it so the server, or a client that should fail to connect, can use that number.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Login()
        {
            Assert.Equal(0, gap.ProgramLogin(new object[] { "ana" }, out data, out error));
        }

        /// <summary>
        /// Stop closes every open connection and so drops all sessions, while Providers and Log
        /// stay because the Server object is the same; Start listens again on the same port.
        /// </summary>
        private void Restart()
        {
            server.Stop();
            server.Start();
        }

        [Fact]
        public void ProgramLogin_AcceptsUser()
        {
            Login();
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLogin_RefusedOrUnreachable()
        {
            Assert.Equal(1, gap.ProgramLogin(new object[] { "" }, out data, out error));
            Assert.Contains("rechazado", error);

            // A second client pointed at a port nobody listens on: a connection failure still
            // returns 0, with data 0 and the failure text in error, which is why callers must also
            // check error.
            KBpGapLi other = new KBpGapLi();
            other.Set_Appserver("127.0.0.1", FreePort().ToString());
            Assert.Equal(0, other.ProgramLogin(new object[] { "ana" }, out data, out error));
            Assert.Equal(0, data);
            Assert.Contains("Could not connect", error);
            other.Dispose();
        }

        [Fact]
        public void Generic_SendsDataAndDBNullAsEmptyString()
        {
            Login();
            Assert.Equal(2, gap.Generic(new object[] { "x", 7 }, out data));
            Assert.Equal(new object[] { "x", 7 }, data);
            // DBNull.Value as input reaches the server as a one-element array holding an empty
            // string, so the count is 1 and the echo is { "" }.
            Assert.Equal(1, gap.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerClock()
        {
            Login();
            // Client and server share this machine's clock, so a one-minute window on either side
            // is enough.
            Assert.InRange(gap.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesServer()
        {
            Login();
            gap.ActualizarSalidas("P01");
            // Each Log line is the operation name, a space and its first argument as Show formats
            // it.
            Assert.Contains("ActualizarSalidas P01", server.Log);
        }

        [Fact]
        public void AsignaEmpresa_ThenBuscarPathProgramaArreglo()
        {
            Login();
            gap.AsignaEmpresa(new object[] { "E01" });
            gap.BuscarPathProgramaArreglo(new object[] { "N1", "N2" }, "a=1", "A", "ana", out data);
            // Each path is empresa/tipo/codigo/programa?params, for example E01 + A + ana + N1 +
            // a=1 gives "E01/A/ana/N1?a=1".
            Assert.Equal(new object[] { "E01/A/ana/N1?a=1", "E01/A/ana/N2?a=1" }, data);
        }

        [Fact]
        public void GenerarRMT_ReturnsRowsAffected()
        {
            Login();
            Assert.Equal(3, gap.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsOutputs()
        {
            Login();
            Assert.Equal(1, gap.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_ApplyUpdates_NullAnswerIsDBNull()
        {
            Login();
            Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates("Emp", new object[] { "Ana", "Luis" }, 0, out count, ref owner));
            Assert.Equal(0, count);
            Assert.Equal(new object[] { "Ana", "Luis" }, server.Providers["Emp"].Rows);
        }

        [Fact]
        public void AS_GetRecords_WrapsParamsAndResetsThem()
        {
            Login();
            provider.AS_ApplyUpdates("Emp", new object[] { "Ana", "Luis" }, 0, out count, ref owner);
            object parameters = DBNull.Value;
            // Count 1 returns only the first row. DBNull.Value as Params is stored on the server
            // as { "" }.
            Assert.Equal(new object[] { "Ana" }, provider.AS_GetRecords("Emp", 1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal(1, count);
            Assert.Equal(new object[] { "" }, server.Providers["Emp"].Params);
            parameters = 5;
            // A count of -1 returns both rows. The scalar 5 reaches the server as { 5 }, yet the
            // caller's ref value comes back as an empty string.
            Assert.Equal(new object[] { "Ana", "Luis" }, provider.AS_GetRecords("Emp", -1, out count, 0, "", ref parameters, ref owner));
            Assert.Equal(new object[] { 5 }, server.Providers["Emp"].Params);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_GetProviderNamesAndParams()
        {
            Login();
            provider.AS_ApplyUpdates("Emp", "Ana", 0, out count, ref owner);
            object parameters = new object[] { "p1", 2 };
            provider.AS_GetRecords("Emp", 0, out count, 0, "", ref parameters, ref owner);
            // Provider names come back as one comma-joined string; with only "Emp" created it is
            // just "Emp".
            Assert.Equal("Emp", provider.AS_GetProviderNames());
            Assert.Equal(new object[] { "p1", 2 }, provider.AS_GetParams("Emp", ref owner));
        }

        [Fact]
        public void AS_DataRequestAndRowRequest()
        {
            Login();
            provider.AS_ApplyUpdates("Emp", "Ana", 0, out count, ref owner);
            Assert.Equal(new object[] { "d" }, provider.AS_DataRequest("Emp", new object[] { "d" }));
            Assert.Equal(new object[] { "" }, provider.AS_DataRequest("Emp", DBNull.Value));
            Assert.Equal("Ana", provider.AS_RowRequest("Emp", "Ana", 1, ref owner));
        }

        [Fact]
        public void AS_Execute_KeepsParams()
        {
            Login();
            provider.AS_ApplyUpdates("Emp", "Ana", 0, out count, ref owner);
            object parameters = new object[] { "p1" };
            provider.AS_Execute("Emp", "UPDATE", ref parameters, ref owner);
            Assert.Equal("UPDATE", server.Providers["Emp"].CommandText);
            Assert.Equal(new object[] { "p1" }, provider.AS_GetParams("Emp", ref owner));
        }

        [Fact]
        public void ServerFaults_ReachCallerAsCOMException()
        {
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => gap.GenerarRMT(new object[] { 1 })).Message);
            Login();
            Assert.Equal("Empresa vacia", Assert.Throws<COMException>(() => gap.AsignaEmpresa(new object[] { "" })).Message);
            Assert.Equal("Proveedor desconocido: X", Assert.Throws<COMException>(() => provider.AS_GetParams("X", ref owner)).Message);
        }

        [Fact]
        public void DroppedSession_RebuiltOnlyWhereRetried()
        {
            Login();
            provider.AS_ApplyUpdates("Emp", "Ana", 0, out count, ref owner);
            Restart();
            // After the restart the session is gone: Generic, BuscarFechaServidor and AS_Execute
            // fail, while AS_GetRecords succeeds and returns the "Ana" row that survived in
            // Providers.
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => gap.Generic(new object[] { 1 }, out data)).Message);
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => gap.BuscarFechaServidor()).Message);
            object parameters = "";
            Assert.Throws<COMException>(() => provider.AS_Execute("Emp", "UPDATE", ref parameters, ref owner));
            // parameters holds "" from the line above; count 0 asks for all rows.
            Assert.Equal(new object[] { "Ana" }, provider.AS_GetRecords("Emp", 0, out count, 0, "", ref parameters, ref owner));
            Restart();
            Assert.Equal(1, gap.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            // Three logins in the log: the test's own plus two the client made after the restarts
            // so it could retry.
            Assert.Equal(3, server.Log.Count(line => line == "ProgramLogin [ana]"));
        }

        [Fact]
        public void Dispose_EndsSession()
        {
            Login();
            // The single login opened exactly one connection, which the server counts as one
            // session.
            Assert.Equal(1, server.OpenSessions);
            gap.Dispose();
            // The server notices the closed connection on its own task, so the count is polled for
            // up to five seconds.
            Assert.True(SpinWait.SpinUntil(() => server.OpenSessions == 0, 5000));
        }
    }
}
