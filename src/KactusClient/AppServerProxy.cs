/*
 * Exposes a remote application service to COM clients. Each public method converts COM variants
 * into the object arrays the service contract expects, forwards the call over the channel held in
 * com, and turns every failure into a COMException. Set_Appserver must run first to build the
 * channel, followed by ProgramLogin, whose input is kept so the connection can be rebuilt later.
 * When a call fails with a CommunicationException, InicializaServer recreates the channel and
 * replays the stored login, and the call is retried once. Timeouts are reported with a fixed
 * session-expired message, and Dispose closes or aborts the channel.
 */
using KactusClient.ServiceReference;
using KactusDiscovery;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KactusClient
{
    /// <summary>
    /// COM registration uses a fixed class id and ProgId, and AutoDual generates a dual interface
    /// so both late-bound and early-bound clients can reach the public methods.
    /// </summary>
    [ComVisible(true)]
    [Guid("AFFF7F88-C987-4C72-838E-8751F1D343D2")]
    [ProgId("KAcHmovcBD.KAcHmovc")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AppServerProxy : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service; it stays null until Set_Appserver runs, so any service call made
        /// before that throws a NullReferenceException, which the general catch wraps into a
        /// COMException.
        /// </summary>
        private IAppServerContract com = null;

        /// <summary>
        /// Last login input and its results; InicializaServer replays g_data_in to log in again
        /// after a reconnect, overwriting g_data_out and g_Txterror.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and service names from the last Set_Appserver call, which InicializaServer reuses
        /// to rebuild the channel.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        /// <summary>
        /// Spanish text saying the session has expired and asking the user to log in again; when a
        /// call times out it is appended with no separator to the exception type name, e.g.
        /// "System.TimeoutException" followed directly by this text.
        /// </summary>
        private string Message = "Su Sesión ha expirado, por favor ingrese nuevamente";

        #region IAppServer Members
        /// <summary>
        /// Sends a delta of changes to the named provider; ErrorCount and OwnerData are filled in
        /// by the service.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object xDataOut; // Return value
            try
            {
                xDataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so the COM caller receives a null
                // variant rather than an empty reference.
                if (xDataOut == null) return DBNull.Value;
                return xDataOut;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first: a fault raised by the service is passed on as its message and does not
                // trigger a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in again, then retries the call once; an exception
                // thrown by this retry is not caught by the sibling handlers and reaches the
                // caller unwrapped.
                InicializaServer();
                xDataOut = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (xDataOut == null) return DBNull.Value;
                return xDataOut;
            }
            catch (TimeoutException ex)
            {
                // TimeoutException is not a CommunicationException, so a timed-out call is not
                // retried; the caller gets the type name plus the session-expired text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other exception is reported with its type name prefixed directly to its
                // message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object xDataOut;
            object[] xArrParams;
            // A null CommandText becomes "", and a DBNull Params becomes "", which then falls
            // through to the wrapping branch below.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            // The contract takes an object array, so an array is passed as is and any other value
            // is wrapped as its only element; for example, Params = 5 gives {5} and DBNull gives
            // {""}.
            if (Params is object[] && !(Params is DBNull)) xArrParams = (object[]) Params;
            else xArrParams = new object[] { Params };
            try
            {
                xDataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xArrParams, ref OwnerData);
                // Params is reset to "" after the call, so whatever the service returns through
                // the ref array xArrParams is not handed back to the COM caller.
                Params = "";
                return xDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                xDataOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xArrParams, ref OwnerData);
                Params = "";
                return xDataOut;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] xArrData;
            // DBNull becomes the one-element array {""}; any other non-array value fails the cast
            // here, outside the try, so that InvalidCastException is not wrapped as a
            // COMException.
            if (Data is DBNull) xArrData = new object[] { "" };
            else xArrData = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, xArrData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, xArrData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Params and OwnerData are passed by reference straight through, so the service's updates
        /// to both reach the caller, including after a retry.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// COM activation needs this parameterless constructor; the channel stays unset until
        /// Set_Appserver is called.
        /// </summary>
        public AppServerProxy()
        {

            com = null;
        }

        /// <summary>
        /// Reconnects using the state saved by Set_Appserver and ProgramLogin, so it relies on both
        /// having run earlier. A nonzero login result throws a COMException carrying the error text
        /// the service returned.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_servidor, g_servicio);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0) throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;
            // The names are stored before the channel is built so that InicializaServer can
            // rebuild the same connection later.
            com = new ServiceWrapper<IAppServerContract>(servidor, servicio).Channel;
        }

        /// <summary>
        /// Logs in on the current channel and stores p_data_in before the cast, so the stored value
        /// is replaced even if the call then fails. Unlike the other calls, every failure here
        /// becomes a COMException carrying only the message and no reconnect is attempted, so
        /// InicializaServer, which calls this method, never re-enters itself.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which is reported as a
                // COMException with its message.
                object[] xDataIn = (object[])p_data_in;
                object[] xDataout;
                int iRetVal = com.ProgramLogin(xDataIn, out xDataout, out p_txtError);
                p_data_out = xDataout;
                return iRetVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                if (((IClientChannel) com).State != CommunicationState.Opened) throw new COMException(ex.Message);
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] xDataIn;
            // As in AS_DataRequest, DBNull becomes {""}, and the cast of any other non-array value
            // happens before the try.
            if (pDataIN is DBNull) xDataIn = new object[] { "" };
            else xDataIn = (object[])pDataIN;
            object[] xDataout;
            int iRetVal;
            try
            {
                iRetVal = com.Generic(xDataIn, out xDataout);
                pDataOUT = xDataout;
                return iRetVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                iRetVal = com.Generic(xDataIn, out xDataout);
                pDataOUT = xDataout;
                return iRetVal;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.BuscarFechaServidor();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                 com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                com.ActualizarSalidas(pStCodProg);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] xDataIn;
            object[] xDataout;
            try
            {
                // The cast is inside the try, so a non-array input is reported as a COMException
                // naming InvalidCastException.
                xDataIn = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(xDataIn, pStParams, pStTipUsua, pStCodUsua, out xDataout);
                pDataOUT = xDataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                xDataIn = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(xDataIn, pStParams, pStTipUsua, pStCodUsua, out xDataout);
                pDataOUT = xDataout;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            object[] xDataIn;
            try
            {
                xDataIn = (object[])pDataIN;
                return com.GenerarRMT(xDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                xDataIn = (object[])pDataIN;
                return com.GenerarRMT(xDataIn);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            object[] xDataIn;
            try
            {
                xDataIn = (object[])pDataIN;
                com.AsignaEmpresa(xDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                xDataIn = (object[])pDataIN;
                com.AsignaEmpresa(xDataIn);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] xDataIn;
            object[] xDataout;
            int iRetVal;
            try
            {
                xDataIn = (object[])pDataIN;
                // pStError is an out parameter filled by the service, and the integer result is
                // returned unchanged.
                iRetVal = com.EjecutarSQL(xDataIn, out xDataout, out pStError);
                pDataOUT = xDataout;
                return iRetVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                xDataIn = (object[])pDataIN;
                iRetVal = com.EjecutarSQL(xDataIn, out xDataout, out pStError);
                pDataOUT = xDataout;
                return iRetVal;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted and a
                // channel in any other state is closed normally.
                if (((IClientChannel) com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel) com).Abort();
                }
                else
                {
                    ((IClientChannel) com).Close();
                }
            }
        }
    }
}
