// Stand-in for the application server: serves the library's own contract on net.tcp, on loopback, with rows kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KRlParrlBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKRlParrlWCF
    {
        static readonly Dictionary<string, List<string>> Rows = new Dictionary<string, List<string>>();

        string user;

        static string Show(object value)
        {
            if (value is byte[] bytes)
                return "[" + Encoding.UTF8.GetString(bytes).Replace("\n", "|") + "]";
            if (value is object[] array)
                return "[" + string.Join(",", array.Select(Show)) + "]";
            if (value is string text)
                return "\"" + text + "\"";
            return value == null ? "null" : value.ToString();
        }

        void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + " user=" + (user ?? "-") + " " + string.Join(" ", args.Select(Show)));
        }

        void Call(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null)
                throw new FaultException("Login required before " + operation);
        }

        static List<string> ProviderRows(string provider)
        {
            List<string> rows;
            if (!Rows.TryGetValue(provider, out rows))
                Rows[provider] = rows = new List<string>();
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string name = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = new object[0];
                pStError = "The user is required";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            var lines = Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            lock (Rows)
                ProviderRows(ProviderName).AddRange(lines);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            List<string> rows;
            lock (Rows)
                rows = ProviderRows(ProviderName).Take(Count < 0 ? int.MaxValue : Count).ToList();
            RecsOut = rows.Count;
            return Encoding.UTF8.GetBytes(string.Concat(rows.Select(row => row + "\n")));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Rows)
                return string.Join(",", Rows.Where(pair => pair.Value.Count > 0).Select(pair => pair.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            lock (Rows)
                return ProviderRows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Localiza(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Localiza", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = "net.tcp://localhost:" + args[0] + "/" + nameof(IKRlParrlWCF);
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKRlParrlWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Console.WriteLine("AppServer listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
