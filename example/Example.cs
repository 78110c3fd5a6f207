// Plays the COM client's part: creates KNmRpico, connects, logs in and calls it as a client of the
// ProgId KNmRpicoBD.KNmRpico does, printing each result.
// Start: mono Example.exe HOST:PORT SERVICE USER PASSWORD

using System;
using KNmRpicoBD;

namespace Example
{
	class Program
	{
		static int Main(string[] args)
		{
			var server = new KNmRpico();
			server.Set_Appserver(args[0], args[1]);
			// A return of 1 means the login failed; error then carries the text, and the program
			// disposes the server and exits with 1.
			if (server.ProgramLogin(new object[] { args[2], args[3] }, out object login, out string error) == 1)
			{
				Console.WriteLine("ProgramLogin: " + error);
				server.Dispose();
				return 1;
			}
			Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])login));
			// Against AppService, this and every later call fault unless ProgramLogin succeeded on
			// the session.
			server.AsignaEmpresa(new object[] { "01" });
			Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

			object ownerData = null;
			object delta = "Cliente 1";
			// Writing Clientes first matters against AppService, whose AS_GetRecords faults on a
			// provider name it has not stored.
			Console.WriteLine("AS_ApplyUpdates: " + server.AS_ApplyUpdates("Clientes", delta, 0, out int errorCount, ref ownerData) + ", errores " + errorCount);
			object parameters = DBNull.Value;
			var records = server.AS_GetRecords("Clientes", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
			Console.WriteLine("AS_GetRecords: " + records + ", registros " + recsOut);

			server.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS Empleado (Codigo INTEGER, Nombre TEXT)" }, out object rows, out error);
			// The values after the SQL text fill the four ? placeholders in order.
			server.EjecutarSQL(new object[] { "INSERT INTO Empleado VALUES (?, ?), (?, ?)", 1, "Ana", 2, "Luis" }, out rows, out error);
			var status = server.EjecutarSQL(new object[] { "SELECT Codigo, Nombre FROM Empleado" }, out rows, out error);
			// AppService returns the rows flattened field by field, so this prints "1, Ana, 2,
			// Luis".
			Console.WriteLine("EjecutarSQL: " + status + ", " + string.Join(", ", (object[])rows) + error);

			server.Dispose();
			return 0;
		}
	}
}
