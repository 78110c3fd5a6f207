// Stand-in for the application server, which can't be had here. It hosts the service IKNmRpicoWCF that
// KNmRpico calls, answers from what it is sent and from the session, and prints each call it receives.
// Start: mono AppServer.exe HOST:PORT SERVICE USER PASSWORD

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mono.Data.Sqlite;
using KNmRpicoBD.ServiceReference;

namespace AppServer
{
	/// <summary>
	/// Host of the service at net.tcp://{address}/{service}, with the user and password a login must match.
	/// </summary>
	public class AppServerHost : ServiceHost
	{
		public readonly string User, Password;

		public AppServerHost(string address, string service, string user, string password) : base(typeof(AppService))
		{
			User = user;
			Password = password;
			AddServiceEndpoint(typeof(IKNmRpicoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/" + service);
		}

		/// <summary>
		/// Opens the host and hands it back; it serves until it is closed.
		/// </summary>
		public static AppServerHost Open(string address, string service, string user, string password)
		{
			var host = new AppServerHost(address, service, user, password);
			host.Open();
			return host;
		}

		static void Main(string[] args)
		{
			var host = Open(args[0], args[1], args[2], args[3]);
			Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
			Thread.Sleep(Timeout.Infinite);
		}
	}

	/// <summary>
	/// One instance per session: the session keeps the logged-in user and the chosen company.
	/// Mono's host sends a FaultException's own text only with IncludeExceptionDetailInFaults.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class AppService : IKNmRpicoWCF
	{
		/// <summary>
		/// One value per provider name, for all sessions.
		/// </summary>
		static readonly Dictionary<string, object> Providers = new Dictionary<string, object>();
		/// <summary>
		/// In-memory database that EjecutarSQL runs on while the server runs.
		/// </summary>
		static readonly SqliteConnection Database = new SqliteConnection("Data Source=:memory:");
		string user, company;

		static AppService()
		{
			Database.Open();
		}

		static string Show(object value)
		{
			return value is object[] items ? "{" + string.Join(", ", items.Select(Show)) + "}" : Convert.ToString(value);
		}

		/// <summary>
		/// Prints the call; faults when the session has no successful login.
		/// </summary>
		void Enter(string operation, params object[] args)
		{
			Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
			if (user == null)
			{
				throw new FaultException("Inicie sesión antes de llamar a " + operation);
			}
		}

		object Provider(string name)
		{
			lock (Providers)
			{
				if (Providers.TryGetValue(name, out object value))
				{
					return value;
				}
			}
			throw new FaultException("El proveedor " + name + " no existe");
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Console.WriteLine("ProgramLogin(" + Show(pDataIN) + ")");
			var host = (AppServerHost)OperationContext.Current.Host;
			if (pDataIN.Length == 2 && host.User.Equals(pDataIN[0]) && host.Password.Equals(pDataIN[1]))
			{
				user = host.User;
				pDataOUT = new object[] { user };
				pStError = "";
				return 0;
			}
			pDataOUT = new object[0];
			pStError = "Usuario o contraseña incorrectos";
			return 1;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Enter("AsignaEmpresa", pDataIN);
			company = (string)pDataIN[0];
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Enter("Generic", pDataIN);
			pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Enter("BuscarFechaServidor");
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Enter("ActualizarSalidas", pStCodProg);
			if (string.IsNullOrEmpty(pStCodProg))
			{
				throw new FaultException("Falta el código del programa");
			}
			Console.WriteLine("Salidas actualizadas: " + pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Enter("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
			pDataOUT = pArrPrograma.Select(program => (object)Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)program)).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Enter("GenerarRMT", pDataIN);
			return pDataIN.Length;
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Enter("EjecutarSQL", pDataIN);
			var values = new List<object>();
			try
			{
				lock (Database)
				{
					using (var command = new SqliteCommand((string)pDataIN[0], Database))
					{
						foreach (var value in pDataIN.Skip(1))
						{
							command.Parameters.Add(new SqliteParameter { Value = value });
						}
						using (var reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								for (int i = 0; i < reader.FieldCount; i++)
								{
									values.Add(reader.IsDBNull(i) ? null : reader.GetValue(i));
								}
							}
						}
					}
				}
			}
			catch (SqliteException e)
			{
				pDataOUT = new object[0];
				pStError = e.Message;
				return 1;
			}
			pDataOUT = values.ToArray();
			pStError = "";
			return 0;
		}

		public int DiasNoTrabajados(object[] pDataIn, out object[] pDataOut, out string pStError)
		{
			Enter("DiasNoTrabajados", pDataIn);
			pDataOut = pDataIn;
			pStError = "";
			return 0;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Enter("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
			lock (Providers)
			{
				Providers[ProviderName] = Delta;
			}
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Enter("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
			var value = Provider(ProviderName);
			RecsOut = value == null ? 0 : 1;
			return value;
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Enter("AS_DataRequest", ProviderName, Data);
			return Provider(ProviderName);
		}

		public object AS_GetProviderNames()
		{
			Enter("AS_GetProviderNames");
			lock (Providers)
			{
				return string.Join(",", Providers.Keys);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Enter("AS_GetParams", ProviderName);
			return Provider(ProviderName);
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Enter("AS_RowRequest", ProviderName, Row, RequestType);
			return Provider(ProviderName);
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Enter("AS_Execute", ProviderName, CommandText, Params);
			lock (Providers)
			{
				Providers[ProviderName] = CommandText;
			}
		}
	}
}
