// Stand-in for the report service proxy and the Oracle database behind it: runs the SQL text it is
// handed, with its named parameters, on PostgreSQL (schema.sql beside this file). It adapts only
// what PostgreSQL cannot run: Oracle's outer-join marker (+) is removed, so those joins act as
// inner joins here, and a subquery in FROM gets an alias. Column names come back upper-cased, as
// Oracle returns them.
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Npgsql;

namespace INTEX.DataBase.Tools
{
    public class IntexReptServBLClient
    {
        private readonly string connectionString;

        public IntexReptServBLClient(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet GetData(string commandText, Dictionary<string, object> parameters)
        {
            DataSet set = new DataSet();
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(ToPostgreSql(commandText), connection))
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                new NpgsqlDataAdapter(command).Fill(set);
            }
            foreach (DataTable table in set.Tables)
                foreach (DataColumn column in table.Columns)
                    column.ColumnName = column.ColumnName.ToUpperInvariant();
            return set;
        }

        private static string ToPostgreSql(string sql)
        {
            sql = sql.Replace("(+)", "");
            Regex subquery = new Regex(@"\bFROM\s*\(", RegexOptions.IgnoreCase);
            int count = 0;
            for (Match match = subquery.Match(sql); match.Success; match = subquery.Match(sql, match.Index + match.Length))
            {
                int depth = 0, end = match.Index + match.Length - 1;
                do
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                while (depth > 0 && ++end < sql.Length);
                sql = sql.Insert(end + 1, " SUBQUERY" + ++count);
            }
            return sql;
        }
    }
}
