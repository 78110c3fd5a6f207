/*
 * Drives KNmRpico the way a COM client would, against an AppServerHost opened in the same process,
 * and checks each call against what AppService sends back. Every test gets a new fixture: the
 * constructor finds a free loopback port, opens the host with a fixed user and password, points
 * the client at it and logs in, and Dispose releases both. Drop restarts the host at the same
 * address, which ends every server session. That lets tests reach the client's reconnect, re-login
 * and retry path, and the inactivity message where no retry applies.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using AppServer;
using KNmRpicoBD;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Calls KNmRpico as a COM client does, against the stand-in server opened in this process on a free
	/// loopback port: Set_Appserver, ProgramLogin, then the call under test.
	/// </summary>
	public class KNmRpicoTests : IDisposable
	{
		const string Service = "KNmRpicoWCF", User = "ana", Password = "clave";
		const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		readonly string address;
		AppServerHost host;
		readonly KNmRpico server = new KNmRpico();

		public KNmRpicoTests()
		{
			// Port 0 lets the system pick a free port; the listener is stopped so the host can
			// bind that port next.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			host = AppServerHost.Open(address, Service, User, Password);
			server.Set_Appserver(address, Service);
			// The login has to come first, because AppService's Enter faults any call made in a
			// session that has no successful login.
			Assert.Equal(0, server.ProgramLogin(new object[] { User, Password }, out _, out string error));
			Assert.Equal("", error);
		}

		public void Dispose()
		{
			server.Dispose();
			host.Abort();
		}

		/// <summary>
		/// Drops every session: the host closes and a new one opens at the same address.
		/// </summary>
		void Drop(string password = Password)
		{
			// Closing the host ends every session, so the server loses the logged-in user and
			// company; reopening with another password makes the client's automatic login fail.
			host.Close();
			host = AppServerHost.Open(address, Service, User, password);
		}

		[Fact]
		public void SetAppserverConnectsAndDisposeClosesTheChannel()
		{
			Assert.IsType<DateTime>(server.BuscarFechaServidor());
			server.Dispose();
			// After Dispose the test expects a COMException whose text names
			// ObjectDisposedException.
			var e = Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { 1 }));
			Assert.Contains("ObjectDisposedException", e.Message);
		}

		[Fact]
		public void ProgramLoginAnswersTheServersStatusOutputAndError()
		{
			Assert.Equal(0, server.ProgramLogin(new object[] { User, Password }, out object dataOut, out string error));
			Assert.Equal(new object[] { User }, dataOut);
			Assert.Equal(1, server.ProgramLogin(new object[] { User, "otra" }, out dataOut, out error));
			Assert.Equal("Usuario o contraseña incorrectos", error);
		}

		[Fact]
		public void AsignaEmpresaChoosesTheSessionsCompany()
		{
			server.AsignaEmpresa(new object[] { "07" });
			// Generic returns the input's length and prefixes user and company, so {"x"} gives 1
			// and {ana, 07, x}.
			Assert.Equal(1, server.Generic(new object[] { "x" }, out object dataOut));
			Assert.Equal(new object[] { User, "07", "x" }, dataOut);
		}

		[Fact]
		public void GenericSendsDBNullAsOneEmptyString()
		{
			// The server must receive DBNull as one empty string: the length is 1, and company is
			// null because AsignaEmpresa was not called.
			Assert.Equal(1, server.Generic(DBNull.Value, out object dataOut));
			Assert.Equal(new object[] { User, null, "" }, dataOut);
		}

		[Fact]
		public void BuscarFechaServidorGivesTheServersDate()
		{
			// Client and server share this machine's clock, so a minute either side covers the
			// call's delay.
			Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidasUpdatesAProgramAndMapsTheServersFault()
		{
			server.ActualizarSalidas("NM001");
			var e = Assert.Throws<COMException>(() => server.ActualizarSalidas(""));
			Assert.Equal("Falta el código del programa", e.Message);
		}

		[Fact]
		public void BuscarPathProgramaArregloFindsEachProgramsPath()
		{
			server.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NMLIQUID" }, "", "A", User, out object dataOut);
			var paths = (object[])dataOut;
			Assert.Equal(2, paths.Length);
			Assert.EndsWith("NMLIQUID", (string)paths[1]);
		}

		[Fact]
		public void GenerarRMTAnswersForWhatItWasSent()
		{
			Assert.Equal(3, server.GenerarRMT(new object[] { "2026", 12, "01" }));
		}

		[Fact]
		public void EjecutarSQLRunsStatementsWithParametersAndReportsDatabaseErrors()
		{
			Assert.Equal(0, server.EjecutarSQL(new object[] { "CREATE TABLE Cargo (Codigo INTEGER, Nombre TEXT)" }, out _, out _));
			Assert.Equal(0, server.EjecutarSQL(new object[] { "INSERT INTO Cargo VALUES (?, ?)", 4, "Jefe" }, out _, out _));
			Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT Nombre, Codigo FROM Cargo WHERE Codigo = ?", 4 }, out object rows, out string error));
			// SQLite hands integer columns back as long, so 4 returns as 4L; values come flattened
			// row by row in column order.
			Assert.Equal(new object[] { "Jefe", 4L }, rows);
			Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT * FROM NoExiste" }, out rows, out error));
			Assert.Contains("NoExiste", error);
		}

		[Fact]
		public void DiasNoTrabajadosAnswersForWhatItWasSent()
		{
			Assert.Equal(0, server.DiasNoTrabajados(new object[] { "1001", 3 }, out object dataOut, out string error));
			Assert.Equal(new object[] { "1001", 3 }, dataOut);
			Assert.Equal("", error);
		}

		[Fact]
		public void DataProviderCallsReachTheProvider()
		{
			object ownerData = null, parameters = new object[] { 1 };
			// AS_ApplyUpdates stores the delta under the provider name and returns null, which the
			// test expects the client to give back as DBNull.Value.
			Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Cargos", "delta", 0, out int errorCount, ref ownerData));
			Assert.Equal(0, errorCount);
			Assert.Equal("delta", server.AS_GetRecords("Cargos", -1, out int recsOut, 0, "", ref parameters, ref ownerData));
			Assert.Equal(1, recsOut);
			Assert.Equal("delta", server.AS_GetParams("Cargos", ref ownerData));
			Assert.Equal("delta", server.AS_RowRequest("Cargos", "fila", 1, ref ownerData));
			Assert.Equal("delta", server.AS_DataRequest("Cargos", new object[] { 2 }));
			// AS_Execute replaces the provider's stored value with the command text, which
			// AS_GetParams then returns.
			server.AS_Execute("Cargos", "DELETE", ref parameters, ref ownerData);
			Assert.Equal("DELETE", server.AS_GetParams("Cargos", ref ownerData));
			Assert.Contains("Cargos", ((string)server.AS_GetProviderNames()).Split(','));
		}

		[Fact]
		public void ServerFaultsBecomeCOMExceptionsWithTheFaultsMessage()
		{
			object ownerData = null;
			Assert.Equal("El proveedor Nadie no existe", Assert.Throws<COMException>(() => server.AS_GetParams("Nadie", ref ownerData)).Message);
			using (var notLoggedIn = new KNmRpico())
			{
				notLoggedIn.Set_Appserver(address, Service);
				Assert.Equal("Inicie sesión antes de llamar a GenerarRMT", Assert.Throws<COMException>(() => notLoggedIn.GenerarRMT(new object[0])).Message);
			}
		}

		[Fact]
		public void GetRecordsAndDataRequestTakeNullCommandTextAndDBNullOrScalarArguments()
		{
			object ownerData = null, parameters = DBNull.Value;
			server.AS_ApplyUpdates("Bancos", "B1", 0, out _, ref ownerData);
			// A null command text must be accepted, and the ref Params must come back as an empty
			// string.
			Assert.Equal("B1", server.AS_GetRecords("Bancos", -1, out _, 0, null, ref parameters, ref ownerData));
			Assert.Equal("", parameters);
			parameters = 5;
			Assert.Equal("B1", server.AS_GetRecords("Bancos", -1, out _, 0, "", ref parameters, ref ownerData));
			Assert.Equal("", parameters);
			Assert.Equal("B1", server.AS_DataRequest("Bancos", DBNull.Value));
		}

		[Fact]
		public void ADroppedSessionReconnectsLogsInAgainAndRetriesOnce()
		{
			object ownerData = null, parameters = DBNull.Value;
			server.AS_ApplyUpdates("Sedes", "S1", 0, out _, ref ownerData);
			server.AsignaEmpresa(new object[] { "07" });
			Drop();
			// This call only succeeds if the client reconnected, logged in again and retried. S1
			// is still there because the server keeps providers in a static table shared by all
			// sessions.
			Assert.Equal("S1", server.AS_GetRecords("Sedes", -1, out _, 0, null, ref parameters, ref ownerData));
			server.Generic(new object[0], out object dataOut);
			// Company 07 on the new session shows that the company was assigned again after the
			// reconnect.
			Assert.Equal(new object[] { User, "07" }, dataOut);
			Drop();
			// "SELECT ? + 1" with parameter 1 yields 2, returned as 2L.
			Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT ? + 1", 1 }, out object rows, out _));
			Assert.Equal(new object[] { 2L }, rows);
		}

		[Fact]
		public void ADroppedSessionGivesTheInactivityMessageWhereNoRetryIsCoded()
		{
			Drop();
			Assert.Contains(Inactivity, Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out _)).Message);
		}

		[Fact]
		public void AReconnectWhoseLoginIsRefusedGivesTheServersError()
		{
			object ownerData = null, parameters = DBNull.Value;
			// The host now wants password "otra", so the client's re-login with "clave" is refused
			// and the server's error text is expected.
			Drop("otra");
			var e = Assert.Throws<COMException>(() => server.AS_GetRecords("Sedes", -1, out _, 0, null, ref parameters, ref ownerData));
			Assert.Equal("Usuario o contraseña incorrectos", e.Message);
		}

		[Fact]
		public void ProgramLoginAfterTheHostClosedAnswersOneWithTheErrorText()
		{
			host.Close();
			// With the host closed, ProgramLogin is expected to return 1 with a non-empty error
			// instead of throwing.
			Assert.Equal(1, server.ProgramLogin(new object[] { User, Password }, out _, out string error));
			Assert.NotEmpty(error);
			server.Dispose();
		}
	}
}
