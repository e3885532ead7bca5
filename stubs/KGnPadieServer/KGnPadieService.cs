// Stand-in for the application server: not the real one. It holds no data; each reply is built
// from the call's own inputs and the session's user, and each call is written to the console.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnPadieBD.ServiceReference;

namespace KGnPadieServer
{
    // Mono's dispatcher sends most operations' FaultException as its generic internal-error fault;
    // with exception details included the client gets the text that was thrown.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnPadieService : IKGnPadieWCF
    {
        static string[] providers = new string[0];
        string user;
        string salida;
        string empresa;

        /// <summary>Opens the host at net.tcp://localhost:port/IKGnPadieWCF serving the named providers.</summary>
        public static ServiceHost Open(int port, params string[] providerNames)
        {
            providers = providerNames;
            ServiceHost host = new ServiceHost(typeof(KGnPadieService));
            host.AddServiceEndpoint(typeof(IKGnPadieWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKGnPadieWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Listening on net.tcp://localhost:{0}/IKGnPadieWCF for providers {1}", args[0], string.Join(",", args.Skip(1)));
            Thread.Sleep(Timeout.Infinite);
        }

        static string Text(object value)
        {
            if (value == null)
                return "null";
            if (value is object[])
                return "{" + string.Join(", ", ((object[])value).Select(v => v is string ? "\"" + v + "\"" : Text(v))) + "}";
            if (value is byte[])
                return System.Text.Encoding.UTF8.GetString((byte[])value);
            return value.ToString();
        }

        // Writes the call to the console; every call but ProgramLogin needs a logged-in session.
        void Call(string operation, params object[] inputs)
        {
            Console.WriteLine("{0} {1}", operation, string.Join(" ", inputs.Select(Text)));
            if (user == null && operation != "ProgramLogin")
                throw new FaultException(operation + ": la sesion no ha iniciado (ProgramLogin)");
        }

        // The session's user, with the company and the last program left when they were given.
        string Who
        {
            get { return user + (empresa == null ? "" : " en " + empresa) + (salida == null ? "" : " tras salir de " + salida); }
        }

        void Provider(string providerName)
        {
            if (!providers.Contains(providerName))
                throw new FaultException("Proveedor no encontrado: " + providerName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            string login = pDataIN != null && pDataIN.Length > 0 ? Text(pDataIN[0]) : "";
            if (login == "" || login == "null")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no indicado";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            Provider(ProviderName);
            return ProviderName + " params " + Text(OwnerData) + " for " + Who;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Provider(ProviderName);
            // One record a parameter, at most Count of them when Count is not negative.
            RecsOut = Count < 0 ? Params.Length : Math.Min(Count, Params.Length);
            return string.Join("\n", Params.Take(RecsOut).Select(p => ProviderName + " [" + CommandText + "] " + Text(p) + " for " + Who))
                + "\n" + RecsOut + " of " + Text(Params);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            return ProviderName + " row " + Text(Row) + " type " + RequestType + " for " + Who;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return System.Text.Encoding.UTF8.GetBytes(ProviderName + " data " + Text(Data) + " for " + Who);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Provider(ProviderName);
            ErrorCount = 0;
            OwnerData = ProviderName + " applied " + Text(Delta) + " for " + Who;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("AS_Execute: comando vacio");
            Params = ProviderName + " executed " + CommandText + " with " + Text(Params) + " for " + Who;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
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
            salida = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + Text(p) + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
            empresa = Text(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            string sql = pDataIN.Length > 0 ? Text(pDataIN[0]) : "";
            pDataOUT = new object[0];
            if (sql == "" || sql == "null")
            {
                pStError = "EjecutarSQL: texto SQL vacio";
                return 1;
            }
            pDataOUT = new object[] { Who + " ejecuto " + sql + " con " + Text(pDataIN.Skip(1).ToArray()) };
            pStError = "";
            return 0;
        }
    }
}
