/*
 * Exposes to COM a class that forwards each IAppServer and IKNmDesap call to a WCF channel and
 * turns WCF errors into COMException. Set_Appserver must run first, because it builds the channel
 * held in com and records the server and service names; ProgramLogin then records its input. With
 * those saved values InicializaServer can rebuild the channel and log in again, after which
 * several methods repeat the failed call once on a CommunicationException or TimeoutException.
 * Object arguments from COM are cast or wrapped into object[] before they reach the channel, and
 * Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KNmDesapBD.ServiceReference;

namespace KNmDesapBD
{
    [ProgId("KNmDesapBD.KNmDesap")]
    [Guid("BB83ED3C-1A85-4152-9C87-BEB900859405")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmDesap : IKNmDesap, IAppServer, IDisposable
    {
        /// <summary>
        /// Added after the exception type name in COMException texts for timeouts and, in several
        /// methods, for communication errors; it tells the user the inactivity time was exceeded
        /// and to sign in again.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// WCF client channel created by Set_Appserver; it is null until then, so any forwarding
        /// call made earlier fails inside its try block and is wrapped by the general handler.
        /// </summary>
        private IDesapWcf com;

        public KNmDesap()
        {

        }

        /// <summary>
        /// Input of the latest ProgramLogin call, replayed by InicializaServer when it logs in
        /// again; g_data_out and g_txtError receive the outputs of that replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_txtError;
        /// <summary>
        /// Server and service names saved by Set_Appserver, so InicializaServer can rebuild the
        /// channel against the same endpoint.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        /// <summary>
        /// Rebuilds the channel from the saved names and repeats the last login with the saved
        /// input. A result of 1, from the service or from ProgramLogin's own communication and
        /// timeout handlers, becomes a COMException with the error text, so the caller never
        /// retries on a channel whose login failed.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            //Se ejecuta el login del programa otra vez
            int retorno = this.ProgramLogin(g_data_in, out g_data_out, out g_txtError);
            if (retorno == 1)
            {
                throw new COMException(g_txtError);
            }
        }

        /// <summary>
        /// Replaces com with a new channel on every call and keeps both names for later
        /// reconnection.
        /// </summary>
        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;
            com = new KactusDiscovery.ServiceWrapper<IDesapWcf>(servidor, servicio).Channel;
        }

        #region IAppServer Members

        /// <summary>
        /// Forwards applied changes to the service. The handler order matters: FaultException
        /// derives from CommunicationException, so it is caught first and surfaces the service's
        /// message instead of triggering a reconnect. Communication and timeout errors reconnect
        /// and retry once; an exception from that retry is not caught by the later handlers and
        /// reaches the caller unwrapped.
        /// </summary>
        public Object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                
                // A null result is returned as DBNull.Value, which COM interop marshals as a
                // VT_NULL variant rather than an empty one.
                if (retorno == null)
                    return DBNull.Value;
                else
                    return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retorno == null)
                    return DBNull.Value;
                else
                    return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retorno == null)
                    return DBNull.Value;
                else
                    return retorno;
            }
            catch (Exception ex)
            {
                // Any other error becomes a COMException whose text joins the type name directly
                // to the message, for example System.InvalidCastException followed by its message
                // with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes COM arguments before forwarding them: a null CommandText becomes an empty
        /// string, and Params must reach the service as an object[].
        /// </summary>
        public Object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            Object[] aArreParams;

            // Se veirifica donde son diferentes de vacio y se crean los arreglos
            if (Params is Object[] && !(Params is DBNull))
                aArreParams = (Object[])Params;
            else
            {
                // A value that is not an array is wrapped in a one-element array; for example
                // DBNull, already replaced by an empty string above, becomes { "" }, and the
                // integer 5 becomes { 5 }.
                aArreParams = new Object[1];
                aArreParams[0] = Params;
            }

            try
            {

                Object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aArreParams, ref OwnerData);

                // The caller's Params is reset to an empty string after the call, so any values
                // the service writes back into aArreParams are not returned to COM.
                Params = "";
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry reuses the same aArreParams array and OwnerData as the failed call.
                InicializaServer();
                Object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aArreParams, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aArreParams, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. DBNull becomes { "" }, and any other type fails the
        /// cast before the try block, so it escapes as an InvalidCastException rather than a
        /// COMException.
        /// </summary>
        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            Object[] arrDatos;
            if (!(Data is DBNull))
                arrDatos = (Object[])Data;
            else
            {
                arrDatos = new Object[1];
                arrDatos[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrDatos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors are retried here; a timeout ends with the inactivity
                // message and no reconnect.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrDatos);
            }
            catch (TimeoutException ex)
            {
                // The text is the exception type name followed directly by the inactivity message,
                // with no space between them.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: a FaultException keeps the service message,
        /// a communication error reconnects and retries once, and a timeout reports inactivity.
        /// </summary>
        public Object AS_GetProviderNames()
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

        /// <summary>
        /// Follows the AS_GetProviderNames pattern; OwnerData is passed by reference both in the
        /// first call and in the retry.
        /// </summary>
        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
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

        /// <summary>
        /// Follows the same pattern, with Row and RequestType passed through unchanged.
        /// </summary>
        public Object AS_RowRequest(String ProviderName, Object Row, int RequestType, ref Object OwnerData)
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
        /// Unlike the other IAppServer members, this method reconnects on no error: communication
        /// errors become a COMException with their own message, and timeouts report inactivity.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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

        #endregion


        /// <summary>
        /// Calls the service login and stores the input before the cast, so InicializaServer can
        /// replay it later. p_data_in must be an object[]; any other type fails the cast and the
        /// last handler rethrows it as a COMException.
        /// </summary>
        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                //Objeto en el que se guardan los datos para llamarlo en caso de conexión
                g_data_in = p_data_in;
                object[] data = (object[])p_data_in;
                object[] data_out;
                int res = com.ProgramLogin(data, out data_out, out p_txtError);
                p_data_out = data_out;
                return res;
                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout errors do not throw. They return 1, set p_data_out to
                // a boxed 0 and put the error text in p_txtError, and that 1 is the result
                // InicializaServer tests for.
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

        /// <summary>
        /// DBNull input is sent as { "" }, and any other input must be an object[]; that cast sits
        /// outside the try block. No error here reconnects: communication and timeout errors both
        /// report the inactivity message.
        /// </summary>
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] arrDatos;

            if (pDataIN is DBNull)
            {
                arrDatos = new Object[1];
                arrDatos[0] = "";

            }
            else
            {
                arrDatos = (Object[])pDataIN;
            }

            try
            {
                object[] datos_out;
                int res = com.Generic(arrDatos, out datos_out);
                pDataOUT = datos_out;
                return res;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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

        /// <summary>
        /// Returns the service's date and time, and no error reconnects. In this method and the
        /// ones after it, COMException texts put two spaces between the type name and the message.
        /// </summary>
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
        /// Sends the program code to the service and expects no result; errors are wrapped the same
        /// way as in BuscarFechaServidor.
        /// </summary>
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

        /// <summary>
        /// pArrPrograma must be an object[]; the cast sits inside the try block, so a wrong type
        /// becomes a COMException. The service's output array is handed back as pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] programa = (object[])pArrPrograma;
                object[] data_out;
                com.BuscarPathProgramaArreglo(programa, pStParams, pStTipUsua, pStCodUsua, out data_out);

                pDataOUT = data_out;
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
        /// Casts the input to object[] and returns the service's integer result; no error
        /// reconnects.
        /// </summary>
        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] data = (object[])pDataIN;
                return com.GenerarRMT(data);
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
        /// Casts the input to object[] and forwards it with no result; no error reconnects.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] data = (object[])pDataIN;
                com.AsignaEmpresa(data);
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
        /// Besides the IAppServer members, this is the only method here that reconnects:
        /// communication and timeout errors call InicializaServer and run the request once more.
        /// </summary>
        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] data = (object[])pDataIN;
                object[] data_out;
                int res = com.EjecutarSQL(data, out data_out, out pStError);
                pDataOUT = data_out;
                return res;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The input is cast again because the first attempt's locals belong to the try
                // block's scope; an error from this retry propagates unwrapped.
                InicializaServer();
                object[] data = (object[])pDataIN;
                object[] data_out;
                int res = com.EjecutarSQL(data, out data_out, out pStError);
                pDataOUT = data_out;
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] data = (object[])pDataIN;
                object[] data_out;
                int res = com.EjecutarSQL(data, out data_out, out pStError);
                pDataOUT = data_out;
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the channel when it is usable and aborts it when it is faulted, because Close on
        /// a faulted WCF channel throws. The cast relies on the channel object implementing
        /// IClientChannel, as WCF client channels do.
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

        #endregion
    }
}
