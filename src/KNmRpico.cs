/*
 * Exposes a session-based WCF service to COM clients by forwarding each call through one channel
 * and turning WCF failures into COMException. Set_Appserver must run first because it builds the
 * channel. ProgramLogin and AsignaEmpresa keep their inputs in fields so that InicializaServer can
 * rebuild the channel, log in again and reassign the company after a connection failure. Some
 * forwarding methods then retry their call once. The others report communication failures and
 * timeouts as a COMException carrying InactivityMessage. COM inputs arrive as object variants, so
 * they are cast to object[], and a DBNull input becomes a one-element array holding an empty
 * string.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;


namespace KNmRpicoBD
{
	#region COM
	/// <summary>
    /// Interface Com.
    /// </summary>
    [ComVisible(true)]
    [Guid("75FD7556-E0E6-4FCD-9CF0-E93C85296291")]
    public interface IKNmRpico
	{
		void Set_Appserver(string valueA, string valueB);//declaracion del metodo Set_AppServer
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);//declaracion del metodo ProgramLogin
		int Generic(object pDataIN,out object pDataOUT);//declaracion del metodo Metodo libre
		DateTime BuscarFechaServidor();//declaracion del metodo BuscarFechaServidor
		void ActualizarSalidas(String pStCodProg);//declaracion del metodo ActualizarSalidas
		void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams,String pStTipUsua,String pStCodUsua,out object pDataOUT);//declaracion del metodo BuscarPathProgramaArreglo
		int GenerarRMT(object pDataIN);//declaracion del metodo GenerarRMT
		void AsignaEmpresa(object pDataIN);//declaracion del metodo AsignaEmpresa
		int EjecutarSQL(object pDataIN,out object pDataOUT,out String pStError);//declaracion del metodo EjecutarSQL
		Int32 DiasNoTrabajados(object pDataIn, out object pDataOut, out string pStError);//declaracion del metodo cálculo de días no trabajados

    }//fin de la declaración de la interface IKNmRpico

    /// <summary>
    /// The AutoDual class interface lets COM clients bind to these members both early and late. The
    /// AS_ methods satisfy Midas.IAppServer by forwarding to the WCF contract's methods of the same
    /// names.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("04A0180E-4AB9-4C2B-871D-166BDBE7E967")]
    [ProgId("KNmRpicoBD.KNmRpico")]
    public class KNmRpico : IKNmRpico, Midas.IAppServer, IDisposable
	{
		/// <summary>
		/// WCF channel to the server. The contract requires a session, so server state from login
		/// and AsignaEmpresa belongs to this channel. InicializaServer sets both again when it rebuilds it.
		/// </summary>
		ServiceReference.IKNmRpicoWCF com;

		/// <summary>
		/// Receives the error text when InicializaServer replays the login, and becomes the message
		/// of the COMException thrown when that replay returns 1.
		/// </summary>
		string g_Txterror;
		/// <summary>
		/// Endpoint values kept by Set_Appserver so that InicializaServer can build a new channel
		/// without the caller supplying them again.
		/// </summary>
		string g_address, g_serviceName;
		/// <summary>
		/// g_data_in and g_empresa hold the last login input and the last successful company
		/// assignment for replay on reconnect; g_data_out only receives the replayed login's
		/// output.
		/// </summary>
		object g_data_in, g_data_out, g_empresa;
		/// <summary>
		/// User-facing text placed in the COMException when a call fails from a timeout or, in
		/// methods that do not reconnect, from a communication failure.
		/// </summary>
		string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		/// <summary>
		/// Both CommunicationException and TimeoutException lead to one reconnect and one repeated
		/// call with the same arguments.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
			
				var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				
				// A null result is returned as DBNull.Value so the COM caller receives a null
				// variant rather than an empty one.
				return result == null ? DBNull.Value : result;
			}
			catch (FaultException e)
			{
				// FaultException derives from CommunicationException, so this clause must stay
				// first; a fault means the server answered, and it is reported without
				// reconnecting.
				throw new COMException(e.Message);
			}
			catch(CommunicationException)
			{
				// If the repeated call throws, that exception leaves the method unwrapped, because
				// sibling catch clauses do not cover code inside a catch. A failed re-login
				// surfaces as the COMException thrown by InicializaServer.
				InicializaServer();
				var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				return result == null ? DBNull.Value : result;
			}
			catch(TimeoutException)
			{
				InicializaServer();
				var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				return result == null ? DBNull.Value : result;
			}
			catch (Exception e)
			{
				// The type name and message are joined with no separator here, unlike the methods
				// further down that insert two spaces.
				throw new COMException(e.GetType().FullName + e.Message);
			}

		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// The server contract takes Params as object[]. A single value is wrapped in a
			// one-element array. Example: a DBNull Params becomes "", which is not an array, so
			// TmpPar is { "" }.
			if (CommandText == null) CommandText = "";
			if (Params is DBNull) Params = "";
			object[] TmpPar;
			if (Params is object[])
			{
				TmpPar = (object[]) Params;			
			}
			else
			{
				TmpPar = new object[1];
				TmpPar[0] = Params;
			}

			try
			{
				var records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref TmpPar, ref OwnerData);
				// After a successful call the caller's Params comes back as an empty string, not
				// the array that the server returned in TmpPar.
				Params = "";
				
				return records;
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				var records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref TmpPar, ref OwnerData);
				Params = "";
				
				return records;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				var records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref TmpPar, ref OwnerData);
				Params = "";
				
				return records;
			}
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName + e.Message);
			}

		}
		
		public object AS_DataRequest(string ProviderName, object Data)
		{
			// The cast runs before the try, so a Data value that is neither DBNull nor object[]
			// raises InvalidCastException directly instead of a COMException.
			object[] TmpPar = !(Data is DBNull) ? (object[]) Data : new object[] { "" };
			try
			{
				
				return com.AS_DataRequest(ProviderName, TmpPar);
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();

				return com.AS_DataRequest(ProviderName, TmpPar);
			}
			catch (TimeoutException e)
			{
				// Here timeouts are not retried; only a CommunicationException leads to a
				// reconnect.
				throw new COMException(e.GetType().FullName + InactivityMessage);
			}
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName + e.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				
				return com.AS_GetProviderNames();
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				
				return com.AS_GetProviderNames();
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + InactivityMessage);
			}
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName + e.Message);
			}

		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + InactivityMessage);
			}
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName + e.Message);
			}

		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + InactivityMessage);
			}
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName + e.Message);
			}

		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				// AS_Execute never reconnects: a communication failure is passed on with its own
				// message, and a timeout gets the inactivity text.
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				throw new COMException(e.Message);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + InactivityMessage);
			}
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName + e.Message);
			}

		}

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				// The input is stored before the server call, so a later reconnect replays this
				// login even if the call fails.
				g_data_in = p_data_in;
				// The cast is inside the try, so a non-array input reaches the last catch clause
				// and becomes a COMException with the cast's message.
				object[] pData = (object[])p_data_in;
				var value = com.ProgramLogin(pData, out object[] pDataOut, out p_txtError);
				p_data_out = pDataOut;

				return value;
            }
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch(CommunicationException e)
			{
				// Connection failures here return 1, a failed login, with the message in
				// p_txtError instead of throwing, so InicializaServer stops the retry.
				p_data_out = 0;
				p_txtError = e.Message;
				return 1;
			}
			catch(TimeoutException e)
			{
				p_data_out = 0;
				p_txtError = e.Message;
				return 1;
			}
			catch (Exception e)
			{
				throw new COMException(e.Message);
			}

		}// fin de la función ProgramLogin

        public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] pData;

			// A DBNull input becomes { "" } so the contract's object[] parameter always receives
			// an array.
			if (pDataIN is DBNull)
			{
				pData = new object[1];
				pData[0] = "";
			}
			else
			{
				pData = (object[])pDataIN;
			}
			try
			{
				var valor = com.Generic(pData, out object[] pDataOut);
				pDataOUT = pDataOut; 
				return valor;
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				// Generic does not reconnect; a broken channel stays broken until a method that
				// calls InicializaServer, or Set_Appserver, replaces it.
				throw new COMException(e.GetType().FullName + InactivityMessage);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + InactivityMessage);
			}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }//fin de la función Generic

		public DateTime BuscarFechaServidor()
		{
			try
			{
				return com.BuscarFechaServidor();
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				// From here on, the type name and the message are separated by two spaces.
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }//fin de la función BuscarFechaServidor
        
        public void ActualizarSalidas(String pStCodProg)
        {
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }//fin de la función ActualizarSalidas

		public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
		{
			try
			{
				object[] pArg = (object[])pArrPrograma;
				com.BuscarPathProgramaArreglo(pArg, pStParams, pStTipUsua, pStCodUsua, out object[] pDataOut);
				pDataOUT = pDataOut;
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }//fin de la función BuscarPathProgramaArreglo

        public int GenerarRMT(object pDataIN)
        {
			try
			{
				object[] pData = (object[])pDataIN;
				return com.GenerarRMT(pData);
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }//fin de la función GenerarRMT

        public void AsignaEmpresa(object pDataIN)
        {
			try
			{
				object[] pData = (object[])pDataIN;
				com.AsignaEmpresa(pData);
				// The company is recorded only after the server accepts it, so a rejected
				// assignment is never replayed by InicializaServer.
				g_empresa = pDataIN;
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
			catch (TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }//fin de la función AsignaEmpresa

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
			try
			{
				object[] pData = (object[])pDataIN;
				var valor = com.EjecutarSQL(pData, out object[] pDataOut, out pStError);
				pDataOUT = pDataOut;
				return valor;
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch (CommunicationException)
			{
				// The cast and the call are repeated on the new channel. The out parameters are
				// assigned only by the call that succeeds.
				InicializaServer();
				object[] pData = (object[])pDataIN;
				var valor = com.EjecutarSQL(pData, out object[] pDataOut, out pStError);
				pDataOUT = pDataOut;
				return valor;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				object[] pData = (object[])pDataIN;
				var valor = com.EjecutarSQL(pData, out object[] pDataOut, out pStError);
				pDataOUT = pDataOut;
				return valor;
			}
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
		}//fin de la función EjecutarSQL
		
		/// <summary>
		/// No reconnect here: communication failures and timeouts both become a COMException with
		/// the inactivity text.
		/// </summary>
		public int DiasNoTrabajados(object pDataIn, out object pDataOut, out string pStError)
		{
			try 
			{
				object[] pData = (object[])pDataIn;
				var valor = com.DiasNoTrabajados(pData, out object[] pDataOutComp, out pStError);
				pDataOut = pDataOutComp;
				return valor;
			}
			catch(FaultException e)
			{
				throw new COMException(e.Message);
			}
			catch(CommunicationException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
			catch(TimeoutException e)
			{
				throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
			}
			catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }			
		}

		#region Funciones generales

		private void InicializaServer()
		{
			// Set_Appserver aborts the old channel, and the required session means server state is
			// tied to that channel, so login and company must be sent again on the new one.
			Set_Appserver(g_address, g_serviceName);
			
			// Reconnect path: rebuilds the channel with the stored endpoint values and replays the
			// last login with the stored input, then the last company assignment. A login result of
			// 1 is turned into a COMException carrying the server's error text, so the retry that
			// follows never runs on a failed login.
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			{
				throw new COMException(g_Txterror);
			}
			// g_empresa stays null until an AsignaEmpresa call succeeds, so a session without a
			// company assignment only logs in again.
			if (g_empresa != null)
			{
				AsignaEmpresa(g_empresa);
			}
		}

		/// <summary>
		/// Must be called before any other method, because com is null until then and every call
		/// goes through it. Calling it again aborts the previous channel before replacing it.
		/// </summary>
		public void Set_Appserver(string valueA, string valueB)
        {
            g_address = valueA;
            g_serviceName = valueB;
			
			// On the first call com is null and there is nothing to abort.
			if (com != null)
			{
				((IClientChannel)com).Abort();
			}
			com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmRpicoWCF>(valueA, valueB).Channel;
        }

		private void OnChannelFaulted(object sender, EventArgs e)
		{
        }

		#endregion

		#region IDisposable Support

		public void Dispose()
		{
			if (com != null)
			{
				// In WCF, Close on a faulted channel throws, so a faulted channel is aborted
				// instead and any other channel is closed.
				if (((IClientChannel)com).State == CommunicationState.Faulted)
				{
					((IClientChannel)com).Abort();
				}
				else
				{
					((ICommunicationObject)com).Close();
				}
			}
		}
		#endregion

		#endregion
	}// fin de la clase KNmRpico
}// fin del namespace KNmRpicoBD
