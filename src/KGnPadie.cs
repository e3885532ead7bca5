/*
 * Exposes a COM object that forwards a set of data-access calls and program-specific calls to a
 * WCF session channel of type IKGnPadieWCF, which ServiceWrapper builds from a server and port.
 * Set_Appserver must run before any forwarding call, because com is null until then. After that,
 * ProgramLogin records the login data. Together these leave g_server, g_port and g_data_in in
 * place, which InicializaServer uses to rebuild the channel and log in again. Each method turns
 * COM variants into object arrays and converts WCF faults and other errors into COMException. Some
 * methods also reconnect and retry once on a CommunicationException.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;

namespace KGnPadieBD
{
    /// <summary>
    /// COM-visible interface for the program-specific calls and channel setup; the fixed Guid is
    /// the interface identity registered for COM clients.
    /// </summary>
    [Guid("3628E47E-D193-4AD4-B5F0-8B701007BCCD")]
    [ComVisible(true)]
    public interface IKGnPadie
    {
        void Set_Appserver(String server, String port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// Created by COM clients through the ProgId. AutoDual generates a dual class interface that
    /// exposes every public member, including the data-access calls that are not listed in
    /// IKGnPadie.
    /// </summary>
    [Guid("990B6DE0-BF17-42BB-B648-3446B2A5E352")]
    [ProgId("KGnPadieBD.KGnPadie")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KGnPadie : IKGnPadie, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF proxy for the current session. It is null until Set_Appserver runs and is replaced
        /// on every Set_Appserver, including the one inside InicializaServer. It is cast to
        /// IClientChannel to abort it, close it or read its state.
        /// </summary>
        private ServiceReference.IKGnPadieWCF com;
        #region AppServer Contract
        /// <summary>
        /// Appended to the exception type name for timeouts and connection errors. In the AS_
        /// methods it follows the type name directly. In the later methods it follows the type name
        /// after two spaces, e.g. "System.TimeoutException  " + Message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the most recent ProgramLogin, kept so that InicializaServer can replay the same
        /// login after rebuilding the channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only g_Txterror is read, as the text of the
        /// COMException raised on a failed replay.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver, reused by InicializaServer.
        /// </summary>
        private string g_server;
        private string g_port;
        /// <summary>
        /// COM activation needs a public parameterless constructor; no channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KGnPadie()
        {

        }
        /// <summary>
        /// Rebuilds the channel from the stored server and port, then logs in again with the stored
        /// input. ProgramLogin reports connection errors and timeouts as result 1, so a
        /// reconnection that cannot reach the server ends here as a COMException carrying that
        /// exception's text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);
            int resp_login;
            resp_login = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // Only 1 counts as failure; any other result code is accepted as a successful login.
            if (resp_login == 1)
                throw new COMException(g_Txterror);
        }
        /// <summary>
        /// Replaces the channel, aborting the previous one; server and port are passed to
        /// ServiceWrapper as they stand and kept for reconnection.
        /// </summary>
        public void Set_Appserver(String server, String port)
        {
            g_server = server;
            g_port = port;
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IKGnPadieWCF>(server, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Sends the delta once. On a connection error it reconnects and sends it once more; on a
        /// timeout it reconnects without resending.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object AS_ApplyUpdatesResult;

            // FaultException derives from CommunicationException, so its catch must come first.
            // Server-reported faults then become a COMException with the server's text instead of
            // triggering a reconnect.
            try
            {

                AS_ApplyUpdatesResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is replaced by DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (AS_ApplyUpdatesResult == null)
                {
                    return System.DBNull.Value;
                }
                return AS_ApplyUpdatesResult;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry runs inside the catch block, so an error from InicializaServer or from
                // the second call escapes with its own exception type instead of passing through
                // the handlers below.
                InicializaServer();
                AS_ApplyUpdatesResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesResult == null)
                {
                    return System.DBNull.Value;
                }
                return AS_ApplyUpdatesResult;
            }
            catch (System.TimeoutException time)
            {
                // The server may already have applied the delta, so it is not sent again: the
                // channel is rebuilt and the timeout is raised.
                InicializaServer();
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error becomes a COMException whose text is the type's full name
                // followed directly by its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before forwarding. A null CommandText becomes "". An
        /// object[] Params is passed as it stands, and any other value is wrapped in a one-element
        /// array. For example, Params = 5 is sent as {5}, and DBNull is sent as {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object AS_GetRecordsResult;
            object[] objParams;

            if (CommandText == null)
                CommandText = "";

            // DBNull is first replaced by "", so it reaches the wrapping branch below as the
            // single element "".
            if (Params is DBNull)
                Params = "";

            if (Params is object[] && !(Params is DBNull))
                objParams = (object[])Params;
            else
            {
                objParams = new object[1];
                objParams[0] = Params;

            }
            try
            {
                AS_GetRecordsResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);

                // After every successful call the caller receives "" in Params; the array that the
                // service returns through objParams is not copied back.
                Params = "";

                return AS_GetRecordsResult;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                AS_GetRecordsResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return AS_GetRecordsResult;
            }
            catch (System.TimeoutException)
            {
                // A timeout is handled like a connection error here: the channel is rebuilt and
                // the read is repeated once.
                InicializaServer();
                AS_GetRecordsResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return AS_GetRecordsResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull is cast to object[]. The cast runs outside the try, so a
        /// wrong type escapes as InvalidCastException and not as a COMException. A null Data passes
        /// the check and is forwarded as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;

            if (Data is DBNull == false)
                objData = (object[])Data;

            else
            {
                objData = new object[1];
                objData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objData);

            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and repeats the request once; errors from this retry are not
                // converted.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (System.TimeoutException time)
            {
                // Timeouts are not retried here; the channel is left as it is.
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Asks the service for its provider list. A connection error triggers one reconnect and
        /// retry; a timeout is raised without a retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the provider's parameters request, with OwnerData passed by reference both
        /// ways. It has the same reconnect-once rule for connection errors.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request unchanged. A connection error causes one reconnect and retry; a
        /// timeout does not.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other data-access calls, a connection error is raised at once as a
        /// COMException with its message, with no reconnect or retry.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {

                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {

                throw new COMException(ce.Message);
            }
            catch (System.TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion //AppServer Contrat
        /// <summary>
        /// Logs in on the current channel. InicializaServer also calls this method, but this method
        /// never reconnects itself, so the two cannot recurse.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                // Stored before the cast and the call, so even a failed or rejected login replaces
                // the input that later reconnections replay.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, and the last catch raises it
                // as a COMException with the message only.
                object[] obj = (object[])p_data_in;

                object[] data;
                int r;
                // The service's result code is returned unchanged; InicializaServer treats 1 as a
                // failed login.
                r = com.ProgramLogin(obj, out data,out p_txtError);
                p_data_out = data;
                return r;
            }
            catch (System.ServiceModel.FaultException fe)
            {

                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Connection and timeout errors here are not raised: the caller gets return value
                // 1, an out value of 0 and the exception text, so InicializaServer raises them as a
                // failed login.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 1;
            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }
        /// <summary>
        /// A DBNull input is sent as {""}. Any other input must be an object[], and that cast runs
        /// outside the try, so a wrong type escapes as InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objDataIN;
            if (pDataIN is DBNull)
            {
                objDataIN = new object[1];
                objDataIN[0] = "";
            }
            else
            {
                objDataIN = (object[])pDataIN;
            }
            try
            {
                object[] objDataOUT;
                int iRespuesta;
                iRespuesta = com.Generic(objDataIN, out objDataOUT);
                pDataOUT = objDataOUT;
                return iRespuesta;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Connection errors and timeouts are raised without a reconnect, as the type name
                // followed by Message.
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the date and time reported by the service; nothing is retried, and every error
        /// is raised with two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code; it has no result and no retry, with the same error conversion
        /// as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast runs inside the try, so a non-array argument becomes a COMException naming
        /// InvalidCastException. The output array is handed back to the caller as a variant.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ArrPrograma = (object[])pArrPrograma;
                object[] objDataOUT;
                com.BuscarPathProgramaArreglo(ArrPrograma, pStParams, pStTipUsua, pStCodUsua,  out objDataOUT);
                pDataOUT = objDataOUT;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Casts the input to object[] inside the try and returns the service's integer result
        /// unchanged, with no reconnect on failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] objDataIN = (object[])pDataIN;
                return com.GenerarRMT(objDataIN);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Casts the input to object[] inside the try and forwards it, with no result and no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] objDataIN = (object[])pDataIN;
                com.AsignaEmpresa(objDataIN);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the request once. A connection error reconnects and runs it once more, casting the
        /// input again for that retry. A timeout reconnects but does not rerun it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {

                object[] objDataIN = (object[])pDataIN;
                object[] objDataOUT;
                // Both out values come straight from the service; on every path that throws, the
                // caller receives neither.
                int res = com.EjecutarSQL(objDataIN, out objDataOUT, out pStError);
                pDataOUT = objDataOUT;
                return res;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The second attempt runs inside the catch, so its errors escape unconverted.
                InicializaServer();
                object[] objDataIN = (object[])pDataIN;
                object[] objDataOUT;
                int res = com.EjecutarSQL(objDataIN, out objDataOUT, out pStError);
                pDataOUT = objDataOUT;
                return res;
            }
            catch (System.TimeoutException te)
            {
                // The server may still complete the statement, so it is not run again: the
                // channel is rebuilt and the timeout is raised.
                InicializaServer();
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted channel is aborted and any other
        /// state is closed normally. com keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }

            }
        }

        #endregion //IDisposable Members

    }
}
