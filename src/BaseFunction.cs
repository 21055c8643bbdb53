using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows.Controls;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// Base of the data classes: the commands are built on OracleDB and run by the report-service
    /// proxy; exAgent builds Excel workbooks.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand;
        public ExcelAgent exAgent;

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        /// <summary>
        /// Hands the command's text and its parameters, by name, to the report service.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            var parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in command.Parameters)
                parameters[parameter.ParameterName] = parameter.Value;
            return proxy.GetData(command.CommandText, parameters);
        }

        /// <summary>
        /// The last length characters of text, or all of it when it is shorter.
        /// </summary>
        public string Right(string text, int length)
        {
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }

        /// <summary>
        /// The date picked in the DatePicker sender as yyyyMMdd; throws when none is picked.
        /// </summary>
        public string GetDate(object sender)
        {
            return ((DatePicker)sender).SelectedDate.Value.ToString("yyyyMMdd");
        }
    }
}
