/*
 * Exposes a remote service to COM clients. Each public method forwards its arguments over a WCF
 * channel of the session-based IKRlParrlWCF contract, then turns the reply, or any exception, into
 * something COM can marshal. Set_Appserver must run first, because it builds the channel from its
 * two strings. ProgramLogin then records its input, so that InicializaServer can later rebuild the
 * channel and log in again with the same values. On a CommunicationException, AS_ApplyUpdates,
 * AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL
 * reconnect that way and send the request once more; ProgramLogin returns 1, and the remaining
 * methods throw a COMException.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;

namespace KRlParrlBD
{
    /// <summary>
    /// COM interface for the login and business operations; the AS_ provider methods of the class
    /// are not declared here.
    /// </summary>
    [Guid("FB5A712F-39B5-41E8-8C55-33A7EB19C34E")]
    [ComVisible(true)]
    public interface IKRlParrl
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns the service's result code; 1 is the value the class treats as a failed login,
        /// and it is also returned on a lost connection or a timeout.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Localiza(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// AutoDual makes COM generate a class interface covering every public method, including the
    /// AS_ members that IKRlParrl lacks, and the ProgId is the name COM clients use to create the
    /// object.
    /// </summary>
    [Guid("49575A54-880F-4544-84B5-E7F5112A40C4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KRlParrlBD.KRlParrl")]
    public class KRlParrl : IKRlParrl, IAppServer, IDisposable
    {

        /// <summary>
        /// Current channel to the service; it is replaced on every Set_Appserver call, including
        /// the calls InicializaServer makes while reconnecting.
        /// </summary>
        ServiceReference.IKRlParrlWCF com;

        //Esto lo necesito en la funcion InicializaServer();
        object g_data_in;
        /// <summary>
        /// Filled by the login that InicializaServer repeats; only g_Txterror is read afterwards,
        /// as the text of the COMException when that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// Inactivity text appended to the exception type name when a timeout, and in several
        /// methods a lost connection, is reported without a retry.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the channel from the last Set_Appserver arguments and repeats the last
        /// ProgramLogin. Callers invoke it inside a catch block, so the COMException it throws on a
        /// failed login is not handled by that method's other catch clauses and reaches the COM
        /// client directly.
        /// </summary>
        private void InicializaServer() //private        
 {

            Set_Appserver(g_valueA, g_valueB);

            // ProgramLogin turns its own connection failures into a return of 1, so a server that
            // is still unreachable also ends here, with the WCF error text as the message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror ) == 1) //Aqui estoy creando los parametros
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Creates no channel; Set_Appserver has to be called before any forwarded method.
        /// </summary>
        public KRlParrl()
		{
		}

        /// <summary>
        /// A forwarded method called before this one finds a null channel; all but ProgramLogin
        /// rethrow the resulting NullReferenceException as a COMException whose message starts with
        /// that type name.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {

        //Guardo los valores para luego volverlos a llamar y seguir ejecutando en la funcion InicializaServer();
            g_valueA = valueA;
            g_valueB = valueB;

            // Each call creates a new channel; the previous one is aborted so its session is released.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel object must also implement IClientChannel, since both the Abort above
            // and Dispose cast it to that type.
            com = new ServiceWrapper<ServiceReference.IKRlParrlWCF>(valueA, valueB).Channel;

        }

        /// <summary>
        /// Sends a delta of changes for the named provider and returns the service's result;
        /// ErrorCount and OwnerData come back from whichever attempt succeeded.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null reply becomes DBNull.Value, which COM interop marshals as a Null variant
                // instead of an Empty one.
                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }

            }
            catch (System.ServiceModel.FaultException ex)
            {
                // This clause has to stay before the CommunicationException one, because
                // FaultException derives from CommunicationException; a service-side fault keeps
                // its own message and is not retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // The old channel is aborted and a new session is logged in before the single
                // retry; a failure of that retry is not caught here.
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return data;
                }
            }

            catch (System.TimeoutException ex)
            {
                // A timeout is not retried: the first attempt may have reached the server, and
                // sending the delta again would apply it twice.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records for the named provider. Params is converted into an object array before
        /// sending and set to an empty string once the call returns, so nothing the service writes
        /// back through the array reaches the caller.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // Example: DBNull becomes "", which is not an array, so the else branch sends {""}; a
            // scalar such as 5 is sent as {5}, and an object[] is sent as it is.
            if (Params is System.DBNull)
                Params = "";

            object[] objArray;
            if (Params is object[] && !(Params is DBNull))
            {
                objArray = (object[])Params;
            }
            else
            {
                objArray = new object[1];
                objArray[0] = Params;
            }

            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                
              
                return data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // Lost connection: reconnect, then send the same objArray once more.
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";

                return data;
            }

            catch (System.TimeoutException ex)
            {

                // Unlike AS_ApplyUpdates and EjecutarSQL, this method handles a timeout the same
                // way as a lost connection, by reconnecting and fetching once more.
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";

                return data;

            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull, null or an object[]; any other value fails the cast before the try
        /// block, so that InvalidCastException is not wrapped in a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objArray;

            if (!(Data is DBNull))
            {
                objArray = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                objArray = new object[1];
                objArray[0] = "";
            }

            try
            {

                return com.AS_DataRequest(ProviderName, objArray);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {

                // Reconnect and resend the same array once.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objArray);


            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }


            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Asks the service for its provider names; a lost connection is retried once after
        /// reconnecting, and a timeout is reported with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {

                return com.AS_GetProviderNames();

            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {

                InicializaServer();
                return com.AS_GetProviderNames();

            }

            catch (System.TimeoutException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a login and returns the service's code, with 1 marking failure. The input is
        /// stored before the call, even when the login then fails, so the next reconnect replays
        /// the most recent attempt.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {

                g_data_in = p_data_in;
                object[] xData;
                // p_data_in must be an object[] or null; any other type fails this cast and lands
                // in the last catch clause as a COMException.
                int intValor = com.ProgramLogin((object[])p_data_in, out xData, out p_txtError);
                p_data_out = xData;
                return intValor;

            }
            catch (System.ServiceModel.FaultException ex)
            {


                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // A lost connection or a timeout does not throw here. The method returns 1, the
                // failed-login result, with output data 0 and the exception message in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;

            }

            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }

            catch (Exception ex)
            {


                // Unlike the other methods, this message carries only the exception text, with no
                // type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }

        /// <summary>
        /// Same pattern as AS_GetProviderNames: one reconnect and retry on a lost connection, with
        /// OwnerData coming back from the attempt that succeeded.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request; Row is passed as received and is not converted into an array
        /// first.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnect and resend once.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Has no retry in any case; every failure becomes a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // Lost connection: there is no reconnect here, and the WCF message is passed on
                // without the type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs the generic service operation and returns its integer result along with the output
        /// array.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] xArray;

            // DBNull is sent as {""}; any value other than DBNull, null or object[] fails the cast
            // outside the try block and reaches the caller unwrapped.
            if (pDataIN is DBNull)
            {
                xArray = new object[1];
                xArray[0] = "";
            }
            else
            {
                xArray = (object[])pDataIN;
            }
            try
            {
                object[] xDataOut;
                int iReg = com.Generic(xArray, out xDataOut);
                pDataOUT = xDataOut;
                return iReg;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect happens here; the channel is left as it is and the error carries
                // the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Returns the service's date and time. Here and in every method below, error messages put
        /// two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends a program code to the service; any failure becomes a COMException and nothing is
        /// retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[] or null; the cast is inside the try block, so any other
        /// type reaches the caller as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] xDataOut;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out xDataOut);
                pDataOUT = xDataOut;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result; as in AsignaEmpresa below, the input must be an
        /// object[] or null, and a bad cast is wrapped in a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs a statement through the service and returns its integer result, the output array
        /// and the error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] xDataOut;

                int iReg = com.EjecutarSQL((object[])pDataIN, out xDataOut, out pStError);

                pDataOUT = xDataOut;

                return iReg;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // A second failure after the reconnect is not caught and passes to the caller
                // unwrapped.
                InicializaServer();

                object[] xDataOut;

                // By this point pDataIN is known to cast, because a bad cast in the first attempt
                // goes to the last catch clause instead.
                int iReg = com.EjecutarSQL((object[])pDataIN, out xDataOut, out pStError);

                pDataOUT = xDataOut;

                return iReg;
            }

            catch (System.TimeoutException ex)
            {
                // A timeout is not retried, as the statement may already have run on the server.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Looks up data through the service and returns its integer result, the output array and
        /// the error text; unlike EjecutarSQL, a lost connection is reported rather than retried.
        /// </summary>
        public int Localiza(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] xDataOut;

                int iReg = com.Localiza((object[])pDataIn, out xDataOut, out pStError);

                pDataOut = xDataOut;

                return iReg;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted and any other
        /// channel is closed gracefully.
        /// </summary>
        public void Dispose()
        {

            if (com != null)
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
