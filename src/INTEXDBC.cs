using System.Data.OracleClient;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// Keeps the Oracle connection and the report-service proxy.
    /// </summary>
    public class INTEXDBC
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;

        public INTEXDBC(OracleConnection OracleDB, IntexReptServBLClient proxy)
        {
            this.OracleDB = OracleDB;
            this.proxy = proxy;
        }
    }
}
