/********************************************
 Stand-in for the application server: the
 operations of one session (one connection).
 Each answer is computed from the input, the
 session's state and the server's providers.
********************************************/
namespace KBpGapLiWCF
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using KBpGapLiBD.ServiceReference;

    #endregion

    public class Provider
    {
        public readonly List<object> Rows = new List<object>();
        public object Params;
        public string CommandText;
    }

    public class Session : IKBpGapLiWCF
    {
        private readonly Server server;
        private string user;
        private string salidas;
        private string empresa;

        public Session(Server server)
        {
            this.server = server;
        }

        private void Check()
        {
            if (user == null) throw new InvalidOperationException("Sesion sin ingreso: llame primero a ProgramLogin");
        }

        private Provider Find(string name)
        {
            Check();
            Provider provider;
            if (!server.Providers.TryGetValue(name, out provider)) throw new InvalidOperationException("Proveedor desconocido: " + name);
            return provider;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check();
            Provider provider;
            if (!server.Providers.TryGetValue(ProviderName, out provider)) server.Providers[ProviderName] = provider = new Provider();
            provider.Rows.AddRange(Delta as object[] ?? new[] { Delta });
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider provider = Find(ProviderName);
            provider.Params = Params;
            object[] rows = provider.Rows.Take(Count > 0 ? Count : int.MaxValue).ToArray();
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Find(ProviderName);
            return Data;
        }

        /// <summary>The contract gives this operation no known type object[], so the names go as one string.</summary>
        public object AS_GetProviderNames()
        {
            Check();
            return string.Join(",", server.Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Find(ProviderName).Params;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Find(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider provider = Find(ProviderName);
            provider.CommandText = CommandText;
            provider.Params = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (name == "")
            {
                pStError = "Usuario vacio: ingreso rechazado";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            salidas = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pArrPrograma.Select(p => (object)(empresa + "/" + pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            if (Convert.ToString(pDataIN[0]) == "") throw new InvalidOperationException("Empresa vacia");
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
