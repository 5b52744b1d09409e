/*
 * Exposes a WCF service to COM clients. Each public method turns COM variants into the object
 * arrays the service contract expects, forwards the call over the single channel held in com, and
 * converts failures into COMException. Set_Appserver must run first, because the constructor opens
 * no channel. Set_Appserver records the host and port, and ProgramLogin records the login data, so
 * that InicializaServer can rebuild the channel and log in again. Several methods react to a lost
 * connection or a timeout by calling InicializaServer and repeating the request once, while the
 * others only report the error. Dispose closes or aborts the channel depending on its state.
 */
using System.ServiceModel;
using System;
using System.Runtime.InteropServices;
using KNmPacjeBD.ServiceReference;

namespace KNmPacjeBD
{
    /// -----------------------------------------------------------
    #region Clase que implementa la interface IKNmPacje
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("75420798-E70C-4843-A621-7E5B8ACD30C3")]
    [ProgId("KNmPacjeBD.KNmPacje")]
    public class KNmPacje : IKNmPacje, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Fixed text reported after the exception type name when a timeout or lost connection is
        /// not retried. For example, a timeout in AS_Execute yields "System.TimeoutException"
        /// immediately followed by this text with no separator, while the methods from
        /// BuscarFechaServidor onward insert two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The one WCF channel every call goes through. It is null until Set_Appserver runs, and
        /// each re-initialisation replaces it with a new channel instead of reusing it.
        /// </summary>
        private IKNmPacjeWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer. It is stored before
        /// the service is called, so even a failed login replaces it.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the replayed login's output and error text. Only g_Txterror is read, as
        /// the message of the COMException thrown when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Last host and port given to Set_Appserver, used to rebuild the channel.
        /// </summary>
        private string g_host;
        private string g_port;


        #region Constructor
        /// <summary>
        /// Opens no connection. Until Set_Appserver is called, com is null and every forwarded call
        /// fails inside its try block, which reports the NullReferenceException as a COMException.
        /// </summary>
        public KNmPacje()
        {

        }

        #endregion
        #region Metodos IKNmPacje


        /// <summary>
        /// Rebuilds the channel from the saved host and port and replays the saved login on it.
        /// Only a result of 1 counts as failure. A 0, which ProgramLogin also returns when the
        /// server is unreachable, lets the caller go on and resend its request on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        /// <summary>
        /// Keeps both values so InicializaServer can rebuild the channel after a dropped
        /// connection. The previous channel is aborted once the new one is in place.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The old channel is held in a local so it can be dropped after com already points at
            // the new one. Abort is used instead of Close because Close throws on a faulted
            // channel, and a channel being replaced from InicializaServer may be faulted.
            IKNmPacjeWCF previous = com;
            // Dispose and the Abort below cast this to IClientChannel, so the object returned must
            // implement it.
            com = new KactusDiscovery.ServiceWrapper<IKNmPacjeWCF>(host, port).Channel;
            if (previous != null) ((IClientChannel)previous).Abort();
        }


        /// <summary>
        /// Forwards the update delta. A null reply is returned as DBNull.Value, which COM interop
        /// hands to the caller as a null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object ret;
            try
            {
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ret == null ? DBNull.Value : ret;
            }
            catch (FaultException ex)
            {
                // A fault is an error reported by the service itself, so only its message is
                // passed on and no reconnect is tried. This catch must stay ahead of the
                // CommunicationException one, because FaultException derives from it and would
                // otherwise trigger a reconnect.
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                // A dropped session is handled by reconnecting, logging in again and sending the
                // same request once more. This second call sits outside any try, so if it fails
                // too, the raw WCF exception reaches the caller instead of a COMException.
                InicializaServer();
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ret == null ? DBNull.Value : ret;
            }

            catch (TimeoutException)
            {
                // Timeouts take the same reconnect-and-resend path.
                InicializaServer();
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ret == null ? DBNull.Value : ret;
            }
            catch (Exception e)
            {
                // Any other error is reported with its full type name prefixed, for example
                // "System.InvalidCastException" immediately followed by the message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The contract takes Params as object[], so whatever COM passes in is normalised to an
        /// array before the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null) CommandText = "";

            // Worked cases: DBNull becomes "", which is not an array, so the else branch sends {
            // "" }. An existing object[] is sent as is. Any other single value, such as the int 5,
            // is wrapped as { 5 }.
            if (Params is DBNull) Params = "";
            object[] o;

            if (Params is object[] && !(Params is DBNull)) o = (object[])Params;
            else
            {
                o = new object[1];
                o[0] = Params;
            }
            object ret;

            try
            {
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                // After a successful call the caller's Params is reset to an empty string. Any
                // values the service wrote back into o are not copied to it.
                Params = "";
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // Reconnects and resends once with the same o array, as in AS_ApplyUpdates. The
                // timeout branch below does the same.
                InicializaServer();
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike AS_GetRecords, any Data that is not DBNull is cast straight to object[] before
        /// the try block. A scalar therefore fails with an InvalidCastException that is not wrapped
        /// in a COMException, while DBNull is sent as { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] o;
            if (!(Data is DBNull)) o = (object[])Data;
            else
            {
                o = new object[1];
                o[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, o);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a lost connection is retried here. A timeout is reported with the fixed
                // Message text instead of the exception's own message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, o);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + Message);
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
            catch (FaultException er)
            {
                throw new COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same pattern as AS_DataRequest: reconnect and resend on a lost connection, and
                // report a timeout with the fixed text.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + Message);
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
                // OwnerData travels by ref, so whatever the service writes into it is returned to
                // the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException er)
            {
                throw new COMException(er.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and resends once. A failure on the resend propagates without
                // wrapping.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + Message);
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
                // Row is passed through untouched, with no DBNull or array normalisation.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException er)
            {
                throw new COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same reconnect-and-resend handling as AS_GetParams.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects. A lost connection is reported with the exception's own message and a
        /// timeout with the fixed Message text. Params and OwnerData return whatever the service
        /// wrote back.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException er)
            {
                throw new COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + Message);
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
                // Saved before the call so InicializaServer can replay exactly this login later.
                g_data_in = p_data_in;
                object[] o2;
                // p_data_in must be an object[] or null. Anything else fails the cast and is
                // rethrown as a COMException carrying only the message.
                int i = com.ProgramLogin((object[])p_data_in, out o2, out p_txtError);
                p_data_out = o2;
                return i;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A lost connection or a timeout is not thrown. The call returns 0, p_data_out is
                // the boxed integer 0 rather than an array, and p_txtError holds the exception
                // text. Only these out values separate this case from a service reply of 0.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException er)
            {
                p_data_out = 0;
                p_txtError = er.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] o;
            // DBNull input is sent as { "" }. Any other value is cast to object[] before the try,
            // so a non-array input fails with an InvalidCastException that this method does not
            // catch.
            if (pDataIN is DBNull)
            {
                o = new object[1];
                o[0] = "";
            }
            else
                o = (object[])pDataIN;

            try
            {
                object[] o2;
                int i = com.Generic(o, out o2);
                pDataOUT = o2;
                return i;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                // No reconnect here: both a lost connection and a timeout are reported as the
                // exception type name plus the fixed Message text.
                throw new COMException(er.GetType().FullName + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's DateTime unchanged. Errors follow the no-retry pattern,
                // with two spaces between the type name and the text.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The program code is forwarded as given. Success is only the absence of a
                // COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] o2;
                // The cast is inside the try, so a non-array pArrPrograma arrives as a
                // COMException naming System.InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out o2);
                pDataOUT = o2;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same no-retry pattern as BuscarPathProgramaArreglo. The service's integer result
                // is returned unchanged.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing is returned, so errors show up only as a COMException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] oIN;
            object[] oOUT;
            int i;

            try
            {
                // The cast is inside the try, so a non-array input is reported as a COMException.
                // pStError is filled by the service, not by this wrapper.
                oIN = (object[])pDataIN;
                i = com.EjecutarSQL(oIN, out oOUT, out pStError);
                pDataOUT = oOUT;
                return i;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and resends once, for both a lost connection and a timeout. oIN is
                // assigned again because the compiler cannot treat the assignment inside the try
                // as complete within the catch block.
                InicializaServer();
                oIN = (object[])pDataIN;
                i = com.EjecutarSQL(oIN, out oOUT, out pStError);
                pDataOUT = oOUT;
                return i;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                oIN = (object[])pDataIN;
                i = com.EjecutarSQL(oIN, out oOUT, out pStError);
                pDataOUT = oOUT;
                return i;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region IDispose Members
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            // Close throws on a faulted channel, so a faulted channel is aborted and any other is
            // closed. Calling Dispose before Set_Appserver does nothing.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }

        }
        #endregion
    }
    #endregion



}
