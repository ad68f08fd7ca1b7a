/********************************************
 Gap Liquidacion de Sueldos
 Clase Validada Login
********************************************/
namespace KBpGapLiBD
{
    #region Using

    using System;
    using System.ServiceModel;
    using System.Runtime.InteropServices;
    using Midas;
    using KBpGapLiBD.ServiceReference;
    using KactusDiscovery;
    #endregion

    /// <summary>
    /// AutoDual generates a dual interface covering every public member, so COM callers reach the
    /// IAppServer methods and Dispose as well as IKBpGapLi.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C8127B8F-F05D-45A8-BCFC-5CD868F3415A")]
    [ProgId("KBpGapLiBD.KBpGapLi")]
    public class KBpGapLi : IKBpGapLi, IAppServer ,IDisposable
    {
        #region Variables

        /// <summary>
        /// This is the WCF proxy that every call goes through. It is null until Set_Appserver runs
        /// and is replaced whenever InicializaServer reconnects.
        /// </summary>
        private IKBpGapLiWCF com;
        /// <summary>
        /// Timeout and communication errors put this text after the exception type name in place of
        /// the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Holds the last ProgramLogin input, which InicializaServer replays on a new channel. The
        /// contract requires a session, so a fresh channel is not logged in.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This field and g_Txterror only receive the outputs of the replayed login; g_Txterror
        /// becomes the COMException text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The endpoint last given to Set_Appserver, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private string g_host;
        private string g_port;

        #endregion
        #region Metodos


        /// <summary>
        /// Faults become COMExceptions with the server's message. A communication error or timeout
        /// reconnects, logs in again and repeats the call once. The repeated call is outside any
        /// handler, so a second failure reaches the caller as the WCF exception itself.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {           
            try
            {
                Object lObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a null variant
                // instead of an empty object reference.
                return lObject == null ? System.DBNull.Value : lObject;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object lObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return lObject == null ? System.DBNull.Value : lObject;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object lObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return lObject == null ? System.DBNull.Value : lObject;
            }
            catch (Exception exc)
            {
                // The exception's full type name is placed directly before its message with no
                // separator.
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }



        /// <summary>
        /// Adapts COM variant arguments to the contract, which takes Params as object[], and
        /// reconnects once on communication errors or timeouts like AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract gets an empty string instead of null.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull from COM becomes "" and is then wrapped below, so the service receives
            // [""].
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] _params;
            // An array passes through as is. Any single value is wrapped, so Params = 5 is sent as
            // [5].
            if (Params is object[])
            {
                _params = (object[])Params;
            }
            else
            {
                _params = new object[1];
                _params[0] = Params;
            }

            // declara objetos necesarios
            try
            {
                Object lObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                // The caller's Params is set to "" after the call. Changes the service makes to
                // _params are not copied back.
                Params = "";
                return lObject;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object lObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return lObject;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object lObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return lObject;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Only the first failure from a communication error is retried. A timeout is reported with
        /// Message and is not retried here.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _params;

            // Anything other than DBNull must already be an object[]. The cast runs before the
            // try, so an InvalidCastException reaches the caller without being wrapped.
            if (!(Data is System.DBNull))
            {
                _params = (object[])Data;
            }
            else
            {
                // DBNull becomes the one-element array [""].
                _params = new object[1];
                _params[0] = "";
            }

            // declara objetos necesarios
            try
            {
                return com.AS_DataRequest(ProviderName, _params);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Reconnecting replays the stored login, then the same request is sent again on
                // the new channel.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _params);
            }
            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Takes no arguments, so a communication error can be retried as is after reconnecting.
        /// </summary>
        public object AS_GetProviderNames()
        {
            // declara objetos necesarios
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Uses the same pattern as AS_GetRecords without argument conversion: one retry after a
        /// communication error, and a COMException for a timeout.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Row and OwnerData go to the service unchanged. Only a communication error triggers a
        /// reconnect and one retry.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Every failure, including a communication error, becomes a COMException. Nothing
        /// reconnects or retries here.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                throw new COMException(cacc.Message);
            }
            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and returns the service's result code, with its output
        /// array in p_data_out.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast, so it is kept for InicializaServer even if
                // the cast below fails.
                g_data_in = p_data_in;

                // Non-array input throws InvalidCastException, which the last catch turns into a
                // COMException carrying only the message.
                object[] pIn = (object[])p_data_in;

                object[] pOut;

                int lngret = com.ProgramLogin(pIn, out pOut, out p_txtError);

                p_data_out = pOut;

                return lngret;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                // Communication and timeout errors do not throw. They return 0 with the exception
                // message in p_txtError, and InicializaServer treats a 0 result as success.
                p_data_out = 0;

                p_txtError = cacc.Message;

                return 0;

            }
            catch (TimeoutException time)
            {
                p_data_out = 0;

                p_txtError = time.Message;

                return 0;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as [""]. All failures become COMExceptions, and communication
        /// errors and timeouts both report Message without reconnecting.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pIn;

            if (pDataIN is System.DBNull)
            {
                 pIn = new object[1];
                 pIn[0] = "";
            }
            else
            {
                pIn = (object[])pDataIN;
            }

            try
            {          
                object[] pOut;
                int lngret = com.Generic(pIn, out pOut);
                pDataOUT = pOut;
                return lngret;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                throw new COMException(cacc.GetType().FullName + Message);
            }
            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. Its messages put two spaces between the exception
        /// type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                throw new COMException(cacc.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Sends the code to the service with no reply value. Every failure is reported as a
        /// COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                throw new COMException(cacc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[], or the cast fails and the last catch reports it. The
        /// service's output array is returned through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pIn = (object[])pArrPrograma;

                object[] pOut;

                com.BuscarPathProgramaArreglo(pIn, pStParams, pStTipUsua, pStCodUsua, out pOut);

                pDataOUT = pOut;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                throw new COMException(cacc.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result as it is. A non-array input or any WCF failure ends
        /// in a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pIn = (object[])pDataIN;

                return com.GenerarRMT(pIn);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                throw new COMException(cacc.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and sends it. Nothing is returned, and nothing is retried on
        /// failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pIn = (object[])pDataIN;
                com.AsignaEmpresa(pIn);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cacc)
            {
                throw new COMException(cacc.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException time)
            {
                throw new COMException(time.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Behaves like ProgramLogin on success. Communication errors and timeouts reconnect and
        /// repeat the call once instead of returning an error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pIn = (object[])pDataIN;
                object[] pOut;
                int lngret = com.EjecutarSQL(pIn, out pOut, out pStError);
                pDataOUT = pOut;
                return lngret;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // pIn and pOut from the try block are out of scope here, so the input is cast
                // again for the repeated call.
                object[] pIn = (object[])pDataIN;
                object[] pOut;
                int lngret = com.EjecutarSQL(pIn, out pOut, out pStError);
                pDataOUT = pOut;
                return lngret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pIn = (object[])pDataIN;
                object[] pOut;
                int lngret = com.EjecutarSQL(pIn, out pOut, out pStError);
                pDataOUT = pOut;
                return lngret;

            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        #region TCP

        /// <summary>
        /// Requires earlier calls to Set_Appserver and ProgramLogin, since it reuses their stored
        /// host, port and login input.
        /// </summary>
        private void InicializaServer()
        {
            // A new channel replaces the current one, which is aborted inside Set_Appserver.
            Set_Appserver(g_host,g_port);
            // A result of 1 from the replayed login counts as a failure, and the service's error
            // text becomes the COMException message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The host and port are stored before the channel is built so that InicializaServer can
        /// rebuild the same endpoint later.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The channel being replaced, often faulted, is aborted so that its session and socket
            // are released.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The Channel of the new ServiceWrapper becomes the proxy that all later calls use.
            com = new ServiceWrapper<IKBpGapLiWCF>(host,port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion
        /// <summary>
        /// Releases the proxy held in com and does nothing when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted and any
                // other channel is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else 
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion
    
    }
}
