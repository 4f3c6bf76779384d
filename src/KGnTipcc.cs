/*
 * Exposes the KGnTipcc service to COM clients by forwarding each call over a WCF channel held in
 * com. It turns COM variants such as DBNull or a single value into the Object[] arguments the
 * service contract expects. Set_Appserver must run first to build the channel, and ProgramLogin's
 * input is stored so that InicializaServer can rebuild the channel and replay that login. Most
 * methods rethrow failures as COMException, and several retry once after InicializaServer when the
 * transport fails. Dispose closes the channel, or aborts it when it has faulted.
 */
using System;
using System.ServiceModel;
using Midas;
using System.Runtime.InteropServices;

namespace KGnTipccBD
{
    #region KGnTipccBD
    /// <summary>
    /// Registered for COM under the ProgId and Guid below. AutoDual also publishes a class
    /// interface, so public members outside IKGnTipcc, such as the AS_ methods and Dispose, are
    /// reachable from COM too.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("BA8F5B1E-8366-413E-A9BF-5694EE7664E7"),
    ProgId("KGnTipccBD.KGnTipcc")]
    public class KGnTipcc : IKGnTipcc, IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after an exception's type name when a call times out or, in some methods, when
        /// the transport fails. For example, a timeout in AS_DataRequest yields the type name, such
        /// as System.TimeoutException, directly followed by this text, while BuscarFechaServidor
        /// and the methods after it put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs and replaced on each reconnect, so every forwarding method
        /// depends on Set_Appserver having been called.
        /// </summary>
        ServiceReference.IKGnTipccWCF com;
        /// <summary>
        /// Last ProgramLogin input, stored before the call so InicializaServer can send it again;
        /// g_data_out and g_Txterror receive the results of that replay.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Server and service names kept by Set_Appserver so that InicializaServer can rebuild the
        /// channel with them.
        /// </summary>
        private String g_Servidor;
        private String g_Servicio;

        /// <summary>
        /// Creates no channel; Set_Appserver must be called before any forwarding method.
        /// </summary>
        public KGnTipcc()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored names and replays the stored login, raising a login
        /// result of 1 as a COMException that carries the returned message. It relies on
        /// Set_Appserver and ProgramLogin having run earlier, and when it throws, the caller's
        /// retry is never attempted.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Returns the service's result with null mapped to DBNull.Value, so COM receives a variant
        /// null. Handler order matters here: FaultException derives from CommunicationException, so
        /// it must be caught first, or a service fault would trigger a reconnect and resend.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                Object resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (resp == null ? DBNull.Value : resp);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A broken transport is repaired and the delta is sent once more. A failure of
                // this second call is not caught by the handlers below and reaches the caller
                // unconverted.
                InicializaServer();
                Object resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (resp == null ? DBNull.Value : resp);
            }
            //   http://msdn.microsoft.com/es-es/library/system.timeoutexception%28v=vs.100%29.aspx#Y0
            catch (TimeoutException ex)
            {
                // The server may have applied the delta already, so it is not sent again: the
                // session is reopened and the timeout reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Other failures, such as a NullReferenceException when Set_Appserver never ran,
                // are reported as the type's full name directly followed by its message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before forwarding. A null CommandText becomes "", an
        /// Object[] Params is passed as is, and any other value is wrapped in a one-element array:
        /// Params 5 becomes {5}, and DBNull becomes "" and then {""}.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            Object[] pVarParams;
            if ((Params is Object[]) && (!(Params is System.DBNull)))
            {
                pVarParams = (Object[])Params;
            }
            else
            {

                pVarParams = new Object[1];
                pVarParams[0] = Params;
            }

            try
            {
                Object resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pVarParams, ref OwnerData);
                // The Params handed back to the caller is reset to an empty string, so any values
                // the service writes back into pVarParams are not passed on.
                Params = "";
                return resp;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pVarParams, ref OwnerData);
                Params = "";
                return resp;
            }
            //   http://msdn.microsoft.com/es-es/library/system.timeoutexception%28v=vs.100%29.aspx#Y0
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timed-out read is sent again after
                // reopening the session. An exception from this retry propagates unconverted.
                InicializaServer();
                Object resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pVarParams, ref OwnerData);
                Params = "";
                return resp;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A non-DBNull Data must already be an Object[]. The cast runs before the try, so an
        /// InvalidCastException reaches the caller as is rather than as a COMException. DBNull is
        /// sent as {""}.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] pVarParams;
            if (!(Data is System.DBNull))
            {
                pVarParams = (Object[])Data;
            }
            else
            {
                pVarParams = new Object[1];
                pVarParams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pVarParams);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and resends once on a transport failure, while a timeout is only
                // reported.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pVarParams);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A transport failure leads to one reconnect and resend; a timeout leads only to a
        /// COMException carrying Message.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_GetParams, this reconnects and resends once on a transport failure and reports a
        /// timeout without resending.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a transport failure is not retried here; only its message
        /// is passed on, without the type name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// Returns the service's code, which InicializaServer treats as failed when it is 1. The
        /// input is stored before the cast, and a non-array input fails that cast, which the
        /// general handler turns into a COMException carrying only the message.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                Object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOUT;
                int resp = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return resp;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A transport failure returns the failure code 1 with the message in p_txtError
                // instead of throwing, so InicializaServer raises it and does not retry.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                // Timeouts are handled like transport failures, returning 1 with a boxed 0 in
                // p_data_out.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as {""}, and any other value is cast to Object[] outside the try,
        /// so a wrong type escapes as an InvalidCastException. No reconnect is attempted: transport
        /// failures and timeouts are both reported with the inactivity text.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] pDataINT;
            if (pDataIN is System.DBNull)
            {
                pDataINT = new Object[1];
                pDataINT[0] = "";
            }
            else
            {
                pDataINT = (Object[])pDataIN;
            }

            try
            {
                Object[] pDataOUTT;
                int resp = com.Generic(pDataINT, out pDataOUTT);
                pDataOUT = pDataOUTT;
                return resp;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }            
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Returns the service's date and time. Every failure, including a transport error, becomes
        /// a COMException without a reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }            
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }            
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try 
            {
                // The cast sits inside the try, so a non-array argument surfaces as a COMException
                // naming InvalidCastException.
                Object[] pArrProgramaT = (Object[])pArrPrograma;
                Object[] pDataOUTT;
                com.BuscarPathProgramaArreglo(pArrProgramaT, pStParams, pStTipUsua, pStCodUsua, out pDataOUTT);
                pDataOUT = pDataOUTT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }            
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // As in BuscarPathProgramaArreglo, a non-array argument is reported as a
                // COMException naming InvalidCastException.
                Object[] pDataINT = (Object[])pDataIN;
                return com.GenerarRMT(pDataINT);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }            
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the array without reconnecting; failures are converted with two spaces between
        /// the type name and the message.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] pDataINT = (Object[])pDataIN;
                com.AsignaEmpresa(pDataINT);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }            
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// On a transport failure the request is run once more after a reconnect, and exceptions
        /// from that retry are not converted to COMException.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            Object[] pDataINT;
            Object[] pDataOUTT;
            int resp;
            try
            {
                // The cast is done again on the retry path because pDataINT is not yet assigned
                // if the first cast threw.
                pDataINT = (Object[])pDataIN;
                resp = com.EjecutarSQL(pDataINT, out pDataOUTT, out pStError);
                pDataOUT = pDataOUTT;
                return resp;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                pDataINT = (Object[])pDataIN;
                resp = com.EjecutarSQL(pDataINT, out pDataOUTT, out pStError);
                pDataOUT = pDataOUTT;
                return resp;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement already, so it is not sent again: the
                // session is reopened and the timeout reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The names are stored before the channel is built so that InicializaServer can rebuild it
        /// later with the same values.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_Servidor = pStServidor;
            g_Servicio = pStServicio;
            // Only the wrapper's Channel is kept; the wrapper object itself is not stored.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnTipccWCF>(pStServidor, pStServicio).Channel;
        }
        
        #region Logica de session caida wcf 
        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; a channel in
        /// any other state is closed normally. Nothing happens if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    }
    #endregion
}
