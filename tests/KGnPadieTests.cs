using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KGnPadieBD;
using KGnPadieServer;
using Xunit;

namespace KGnPadieTests
{
    /// <summary>Drives KGnPadie as the COM client does, against the stand-in server on a free loopback port.</summary>
    public class KGnPadieTests : IDisposable
    {
        static readonly string[] Providers = { "clientes", "pedidos" };
        readonly int port;
        ServiceHost host;
        readonly KGnPadie padie = new KGnPadie();

        public KGnPadieTests()
        {
            // Port 0 makes the system pick a free loopback port; the listener is stopped at once
            // only to free that port for the host to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KGnPadieService.Open(port, Providers);
            padie.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            padie.Dispose();
            host.Close();
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, padie.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        [Fact]
        public void ProgramLogin_AnswersZeroWithTheUser_OrOneWithTheServersErrorForAnEmptyUser()
        {
            object dataOut;
            string error;
            Assert.Equal(0, padie.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            // A second client gets its own session, so its failed login leaves the ana session
            // untouched.
            KGnPadie other = new KGnPadie();
            other.Set_Appserver("localhost", port.ToString());
            Assert.Equal(1, other.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);
            other.Dispose();
        }

        [Fact]
        public void AS_GetProviderNames_AndAS_GetParams()
        {
            Login();
            Assert.Equal("clientes,pedidos", padie.AS_GetProviderNames());
            object ownerData = "o1";
            Assert.Equal("pedidos params o1 for ana", padie.AS_GetParams("pedidos", ref ownerData));
        }

        [Fact]
        public void AS_GetRecords_WrapsAScalarParamAsOneItemArray_AndResetsParams()
        {
            Login();
            int recsOut;
            object param = 5;
            object ownerData = null;
            // Count -1 makes RecsOut equal Params.Length; the scalar 5 reaches the server as {5},
            // so one line "clientes [select] 5 for ana" is followed by "1 of {5}", and afterwards
            // param holds an empty string.
            object records = padie.AS_GetRecords("clientes", -1, out recsOut, 0, "select", ref param, ref ownerData);
            Assert.Equal("clientes [select] 5 for ana\n1 of {5}", records);
            Assert.Equal(1, recsOut);
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_ReturnsTheServersNullAsDBNull()
        {
            Login();
            int errorCount;
            object ownerData = "o1";
            Assert.Equal(DBNull.Value, padie.AS_ApplyUpdates("clientes", "delta", 10, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("clientes applied delta for ana", ownerData);
        }

        [Fact]
        public void AS_RowRequest_AndAS_DataRequest_SendingDBNullAsOneEmptyString()
        {
            Login();
            object ownerData = null;
            Assert.Equal("pedidos row 42 type 3 for ana", padie.AS_RowRequest("pedidos", 42, 3, ref ownerData));
            // DBNull.Value reaches the server as one empty string, which Text writes quoted as
            // {""}; this reply comes back as UTF-8 bytes.
            Assert.Equal("pedidos data {\"\"} for ana", Encoding.UTF8.GetString((byte[])padie.AS_DataRequest("pedidos", DBNull.Value)));
            Assert.Equal("pedidos data {\"a\", 2} for ana", Encoding.UTF8.GetString((byte[])padie.AS_DataRequest("pedidos", new object[] { "a", 2 })));
        }

        [Fact]
        public void AS_Execute_AndGeneric()
        {
            Login();
            object param = "p1";
            object ownerData = null;
            padie.AS_Execute("clientes", "borrar", ref param, ref ownerData);
            Assert.Equal("clientes executed borrar with p1 for ana", param);

            object dataOut;
            Assert.Equal(2, padie.Generic(new object[] { 1, "b" }, out dataOut));
            Assert.Equal(new object[] { "b", 1 }, (object[])dataOut);
            // DBNull.Value goes as {""} here too: length 1, and reversed it is the same array.
            Assert.Equal(1, padie.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ActualizarSalidas_AsignaEmpresa()
        {
            Login();
            Assert.InRange(padie.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            padie.ActualizarSalidas("PRG01");
            padie.AsignaEmpresa(new object[] { "01", "Acme" });
            object ownerData = null;
            // AsignaEmpresa keeps the Text of the whole array and ActualizarSalidas the code, so
            // the user part grows to "ana en {...} tras salir de PRG01"; null OwnerData prints as
            // null.
            Assert.Equal("clientes params null for ana en {\"01\", \"Acme\"} tras salir de PRG01", padie.AS_GetParams("clientes", ref ownerData));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_GenerarRMT()
        {
            Login();
            object dataOut;
            padie.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "-x", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "A/ana/nomina.exe -x", "A/ana/ventas.exe -x" }, (object[])dataOut);
            Assert.Equal(3, padie.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_AnswersOneWithTheErrorForEmptySql()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, padie.EjecutarSQL(new object[] { "select 1", 7 }, out dataOut, out error));
            // Items after the first are the SQL's values, so {"select 1", 7} gives "con {7}"; an
            // empty first item answers 1 without throwing.
            Assert.Equal(new object[] { "ana ejecuto select 1 con {7}" }, (object[])dataOut);
            Assert.Equal(1, padie.EjecutarSQL(new object[] { "", 7 }, out dataOut, out error));
            Assert.Equal("EjecutarSQL: texto SQL vacio", error);
        }

        [Fact]
        public void ServerFaults_ReachTheCallerAsCOMExceptionWithTheServersText()
        {
            Assert.Equal("AS_GetProviderNames: la sesion no ha iniciado (ProgramLogin)",
                Assert.Throws<COMException>(() => padie.AS_GetProviderNames()).Message);
            Login();
            object param = "p";
            object ownerData = null;
            Assert.Equal("Proveedor no encontrado: facturas",
                Assert.Throws<COMException>(() => padie.AS_Execute("facturas", "x", ref param, ref ownerData)).Message);
            Assert.Equal("AS_Execute: comando vacio",
                Assert.Throws<COMException>(() => padie.AS_Execute("clientes", "", ref param, ref ownerData)).Message);
        }

        /// <summary>
        /// Closing the host ends its sessions; the new host on the same port starts with no user.
        /// </summary>
        void RestartServer()
        {
            host.Close();
            host = KGnPadieService.Open(port, Providers);
        }

        [Fact]
        public void LostConnection_RetriedCallsReconnectAndLogInAgain_UpdatesAndSqlAreNotSentTwice_GenericDoesNot()
        {
            Login();
            RestartServer();
            int recsOut;
            object param = new object[] { "x", "y" };
            object ownerData = null;
            // "for ana" only comes from a session where ProgramLogin ran, so the client must have
            // reconnected and logged in again on the new host.
            Assert.Equal("clientes [q] x for ana\nclientes [q] y for ana\n2 of {\"x\", \"y\"}",
                padie.AS_GetRecords("clientes", -1, out recsOut, 0, "q", ref param, ref ownerData));

            RestartServer();
            int errorCount;
            // After a restart this call is not retried: the COMException's message ends with the
            // timeout text.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                Assert.Throws<COMException>(() => padie.AS_ApplyUpdates("clientes", "delta", 10, out errorCount, ref ownerData)).Message);
            RestartServer();
            object dataOut;
            string error;
            // EjecutarSQL fails the same way once, yet the next identical call answers 0, with
            // "con {}" since nothing follows the SQL.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                Assert.Throws<COMException>(() => padie.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error)).Message);
            Assert.Equal(0, padie.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana ejecuto select 2 con {}" }, (object[])dataOut);

            RestartServer();
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                Assert.Throws<COMException>(() => padie.Generic(new object[] { 1 }, out dataOut)).Message);
        }
    }
}
