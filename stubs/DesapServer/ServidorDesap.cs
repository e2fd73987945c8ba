// Stand-in for the Kactus application server behind IKNmDesapWCF, which can't be had here.
// Each operation computes its answer from what it gets; the providers' data stays in memory,
// shared by every session, for the life of the process.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using KNmDesapBD.ServiceReference;

namespace DesapServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorDesap : IDesapWcf
    {
        static readonly ConcurrentDictionary<string, object> datos = new ConcurrentDictionary<string, object>();
        static readonly ConcurrentDictionary<string, object> parametros = new ConcurrentDictionary<string, object>();

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorDesap));
            KactusDiscovery.TiposConocidos.Aplicar(host.AddServiceEndpoint(typeof(IDesapWcf), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KNmDesap").Contract);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8090;
            ServiceHost host = Abrir(puerto);
            Console.WriteLine("Servidor en net.tcp://localhost:" + puerto + "/KNmDesap; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        static void Log(string operacion, params object[] valores)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", valores.Select(Texto)) + ")");
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo != null ? "[" + string.Join(", ", arreglo.Select(Texto)) + "]" : valor == null ? "null" : valor.ToString();
        }

        // Devuelve 0 y los datos recibidos, o 1 y el error cuando el primer dato esta vacio
        static int Responder(object[] pDataIN, out object[] pDataOUT, out string pStError, string error)
        {
            pDataOUT = pDataIN;
            pStError = string.IsNullOrEmpty(pDataIN[0] as string) ? error : "";
            return pStError == "" ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object registros;
            if (!datos.TryGetValue(ProviderName, out registros))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            RecsOut = Params.Length;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            return string.Join(",", datos.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            object valor;
            parametros.TryGetValue(ProviderName, out valor);
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            return Responder(pDataIN, out pDataOUT, out pStError, "Usuario vacio: ingreso rechazado");
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(pStParams + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            return Responder(pDataIN, out pDataOUT, out pStError, "Sentencia SQL vacia");
        }
    }
}
