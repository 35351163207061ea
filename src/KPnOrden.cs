/*
 * Forwards calls from COM clients to a WCF service channel typed IKPnOrdenWCF, turning COM
 * variants such as DBNull or single values into object[] arguments and turning each caught
 * exception into a COMException. Set_Appserver must run before any other call, because each method
 * uses the channel field com, which stays null until then. ProgramLogin keeps its input so that
 * InicializaServer can rebuild the channel and replay the same login after a communication
 * failure, after which several methods repeat their call once. Dispose closes the channel, or
 * aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KPnOrdenBD.ServiceReference;
using KactusDiscovery;

namespace KPnOrdenBD
{
    /// <summary>
    /// Exposed to COM under a fixed ProgId and GUID with an AutoDual class interface; the AS_
    /// methods serve the Midas.IAppServer contract and the rest serve IKPnOrden.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KPnOrdenBD.KPnOrden")]
    [Guid("E9B07DF1-7B37-4B72-85EA-06876DE7BEAC")]
    public class KPnOrden : IKPnOrden, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Proxy channel to the service; null until Set_Appserver runs, and replaced by each
        /// reconnect through InicializaServer.
        /// </summary>
        private IKPnOrdenWCF com;

        /// <summary>
        /// Input of the last ProgramLogin call, stored even if that login fails; InicializaServer
        /// sends it again after rebuilding the channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login; InicializaServer throws it as the COMException message
        /// when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Server and port last passed to Set_Appserver, kept so InicializaServer can build a new
        /// channel to the same endpoint.
        /// </summary>
        private string g_Servidor;
        private string g_Puerto;
        /// <summary>
        /// Text appended after the exception type name when a call fails with a timeout, and in
        /// some methods with a communication failure; it tells the user the inactivity time was
        /// exceeded and asks them to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Delphi Code

        /// <summary>
        /// Sends the delta to the service. A CommunicationException leads to one reconnect and one
        /// retry. A failure of the retry is not caught here and reaches the COM caller as thrown.
        /// A TimeoutException leads to a reconnect but no retry, since the service may already
        /// have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            object rtncom;

            try
            {
                rtncom = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so the COM caller gets a Null variant
                // rather than an empty one.
                if (rtncom == null)
                { return DBNull.Value; }
                return rtncom;
            }
            catch (FaultException ex)
            {
                // Faults raised by the service keep only their message, without the exception type
                // name that the other branches add.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login fails, InicializaServer throws a COMException from here
                // and the delta is not sent again.
                InicializaServer();
                rtncom = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rtncom == null)
                { return DBNull.Value; }
                return rtncom;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes an empty string, which the next step wraps in an array.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] pDataIn;
            // An object[] is sent as it is; any other value is wrapped in a one-element array, so
            // the service always receives object[]. Example: Params = 5 gives {5}, and DBNull
            // gives {""}.
            if ((Params is object[]) && (!(Params is System.DBNull)))
            {
                pDataIn = (object[])Params;
            }
            else
            {
                pDataIn = new object[1];
                pDataIn[0] = Params;
            }

           
            object Valrtn;



            try
            {
                Valrtn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIn, ref OwnerData);
                // The caller's Params comes back as an empty string; anything the service wrote
                // back into pDataIn is not copied to it.
                Params = "";
                return Valrtn;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
                
            }
            catch (CommunicationException)
            {
                // Reconnects, replays the login and asks once more; an exception from this second
                // call is not caught here.
                InicializaServer();
                Valrtn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIn, ref OwnerData);
                Params = "";

                return Valrtn;
            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here also leads to a reconnect and a
                // second read instead of an exception.
                InicializaServer();
                Valrtn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIn, ref OwnerData);
                Params = "";

                return Valrtn;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pDataIn;
            // Any value other than DBNull is cast to object[]; this cast is outside the try block,
            // so a failed cast reaches the caller as InvalidCastException rather than
            // COMException. DBNull becomes {""}.
            if (!(Data is System.DBNull))
            {
                pDataIn = (object[])Data;
            }
            else
            {
                pDataIn = new object[1];
                pDataIn[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pDataIn);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the request once; a second failure propagates uncaught.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pDataIn);
            }
            catch (TimeoutException ex)
            {
                // A timeout neither reconnects nor repeats the request.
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
                // Reconnects and repeats the call once; an exception from the second call reaches
                // the caller uncaught.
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


        public object AS_GetParams(string ProviderName, ref Object OwnerData)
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref Object OwnerData)
        {
            

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType,  ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and sends the row request once more; the retry is outside any try
                // block.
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


        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref Object OwnerData)
        {

            try
            {
                // Params and OwnerData come back as the service returns them through the ref
                // parameters.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike the other AS_ methods, a communication failure here neither reconnects
                // nor repeats the command; it surfaces as a COMException with the bare message.
                throw new COMException(ex.Message);
                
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




        public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
        {

            try
            {
                // Stored before the call, so a later reconnect replays this login even if this
                // attempt fails.
                g_data_in = p_data_in;
                // The cast is inside the try block, so input that is not an object[] ends in the
                // general catch and becomes a COMException.
                object[] pDataIn = (object[])p_data_in;
                object[] pDataOut;
                
                int retval = com.ProgramLogin (pDataIn, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return retval;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures are reported through the return value: 1, with 0 as
                // output and the exception message as error text. InicializaServer relies on this
                // 1 to detect a failed relogin.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

       
        public int Generic(object pDataIN, out Object pDataOUT)
        {
            object[] pDataIn;

            // DBNull is sent as the one-element array {""}; any other value is cast to object[]
            // before the try block, so a failed cast is not turned into a COMException.
            if (pDataIN is System.DBNull)
            {
                pDataIn = new System.Object[1];
                pDataIn[0] = "";
            }
            else
            {
                pDataIn = (object[])pDataIN;
            }

            try
            {
                object[] rpDataOut;
                int retval = com.Generic(pDataIn, out rpDataOut);
                pDataOUT = rpDataOut;
                return retval;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect or repeat here: communication failures and timeouts both throw the
                // same type-name-plus-Message text.
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (CommunicationException ex)
            {
                // Messages in this and the following methods put two spaces between the exception
                // type name and the text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so an argument that is not an object[] becomes
                // a COMException naming InvalidCastException.
                object[] arr = (object[])pArrPrograma;               
                object[] rpDataOut;
                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out rpDataOut);
                pDataOUT = rpDataOut;
                       
            
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged; failures are never repeated.
                return com.GenerarRMT((object[])pDataIN);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public void AsignaEmpresa(object pDataIN)
        {            
            try
            {
                com.AsignaEmpresa((object[])pDataIN);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }





        /// <summary>
        /// Runs SQL on the service. On a communication failure it reconnects once and repeats the
        /// call with the same input. pStError comes from whichever call completed. On a timeout it
        /// reconnects but does not repeat the call, since the service may already have run it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            object[] pDataO;
            int retval;
            object[] pDataI;

            try
            {
                pDataI = (object[])pDataIN;                
                retval = com.EjecutarSQL(pDataI, out pDataO, out pStError);


                pDataOUT = pDataO;
                return retval;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws a COMException that
                // leaves this catch, and the SQL is not run again.
                InicializaServer();

                // The input is cast again because C# does not treat variables assigned inside the
                // try block as definitely assigned in a catch block.
                pDataI = (object[])pDataIN;                
                retval = com.EjecutarSQL(pDataI, out pDataO, out pStError);
                pDataOUT = pDataO;
                return retval;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region New COM Code

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
            // Aborts any channel held before, then replaces the channel reference.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The channel is taken from a new ServiceWrapper for this server and port; the wrapper
            // object itself is not kept.
            com = new ServiceWrapper<KPnOrdenBD.ServiceReference.IKPnOrdenWCF>(pStServidor, pStPuerto).Channel;
        }

        /// <summary>
        /// Rebuilds the channel, then replays the stored login on it; the order matters because
        /// ProgramLogin calls through com. A return value of 1 throws a COMException carrying the
        /// login's error text, so callers retrying after a communication failure stop there; any
        /// other return value counts as success.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        private void OnChannelFaulted(Object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because calling Close on it throws
                // CommunicationObjectFaultedException; any other state is closed normally.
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
