// Stand-in for the Kactus application server: what each operation answers, made from the caller's input.
using KactusClient.ServiceReference;

class Servicio : IAppServerContract
{
    static readonly Dictionary<string, List<object>> Filas = new Dictionary<string, List<object>>();
    static readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();

    public bool Conectado { get; private set; }
    public object Empresa { get; private set; }

    public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        Conectado = pDataIN?.Length > 1 && $"{pDataIN[0]}" != "" && $"{pDataIN[1]}" != "";
        pDataOUT = Conectado ? new object[] { pDataIN[0] } : new object[0];
        pStError = Conectado ? "" : "Usuario o clave inválidos";
        return Conectado ? 0 : 1;
    }

    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
        lock (Filas)
        {
            Filas.TryAdd(ProviderName, new List<object>());
            Filas[ProviderName].AddRange((object[])Delta);
        }
        ErrorCount = 0;
        return null;
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
    {
        object[] filas;
        lock (Filas) filas = Filas.GetValueOrDefault(ProviderName, new List<object>()).Take(Count < 0 ? int.MaxValue : Count).ToArray();
        RecsOut = filas.Length;
        return filas;
    }

    public object AS_GetProviderNames()
    {
        lock (Filas) return Filas.Where(f => f.Value.Count > 0).Select(f => (object)f.Key).ToArray();
    }

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
        lock (Filas) Parametros[ProviderName] = Params;
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
        lock (Filas) return Parametros.GetValueOrDefault(ProviderName, new object[0]);
    }

    public object AS_DataRequest(string ProviderName, object[] Data) => Data;

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) => Row;

    public int Generic(object[] pDataIN, out object[] pDataOUT)
    {
        pDataOUT = pDataIN;
        return pDataIN.Length;
    }

    public DateTime BuscarFechaServidor() => DateTime.Now;

    public void ActualizarSalidas(string pStCodProg) { }

    public void AsignaEmpresa(object[] pDataIN) => Empresa = pDataIN[0];

    public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) => pDataOUT = pArrPrograma;

    public int GenerarRMT(object[] pDataIN) => pDataIN.Length;

    public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        bool vacia = $"{pDataIN?.FirstOrDefault()}" == "";
        pDataOUT = vacia ? new object[0] : pDataIN;
        pStError = vacia ? "Sentencia SQL vacía" : "";
        return vacia ? 1 : 0;
    }
}
