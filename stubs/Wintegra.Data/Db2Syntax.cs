// Part of the Wintegra DB2 client stand-in: rewrites the DB2 syntax that PostgreSQL cannot
// parse. Everything else is passed on as it is.
using System.Text;
using System.Text.RegularExpressions;

namespace Wintegra.Data.Db2Client
{
    internal static class Db2Syntax
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        private static readonly Regex NewTable = new Regex(@"^\s*SELECT\s+ID\s+FROM\s+NEW\s+TABLE\s*\(\s*(INSERT\b.*)\)\s*$", Options | RegexOptions.Singleline);
        private static readonly Regex CurrentTimestamp = new Regex(@"\bCURRENT\s+TIMESTAMP\b", Options);
        private static readonly Regex Blob = new Regex(@"\bBLOB\s*\(\s*\d+\s*\)", Options);
        private static readonly Regex Vargraphic = new Regex(@"\bVARGRAPHIC\s*\(", Options);
        private static readonly Regex CteAll = new Regex(@"(?<=[\s,])all(?=\s+as\s*\()", Options);
        private static readonly Regex DefaultNamespace = new Regex(@"XMLNAMESPACES\s*\(\s*DEFAULT\s+('[^']*')\s*\)", Options);
        private static readonly Regex XPathVariable = new Regex(@"'\$\w+/", Options);
        private static readonly Regex PassingAlias = new Regex(@"(\bpassing\s+[\w.]+)\s+as\s+""\w+""", Options);
        private static readonly Regex ColumnPath = new Regex(@"\bpath\s+'(\w+)'", Options);

        /// <summary>
        /// PostgreSQL text of a DB2 statement; "?" markers become $1..$n (markers = n).
        /// </summary>
        public static string ToPostgres(string sql, out int markers)
        {
            sql = NewTable.Replace(sql, "$1 RETURNING ID");
            sql = CurrentTimestamp.Replace(sql, "LOCALTIMESTAMP");
            sql = Blob.Replace(sql, "bytea");
            sql = Vargraphic.Replace(sql, "varchar(");
            sql = CteAll.Replace(sql, "\"all\"");
            if (DefaultNamespace.IsMatch(sql))
            {
                // PostgreSQL takes no DEFAULT namespace: the same namespace gets a prefix.
                sql = DefaultNamespace.Replace(sql, "XMLNAMESPACES($1 AS db2)");
                sql = XPathVariable.Replace(sql, "'/db2:");
                sql = PassingAlias.Replace(sql, "$1");
                sql = ColumnPath.Replace(sql, "path 'db2:$1'");
            }
            return BindMarkers(sql, out markers);
        }

        private static string BindMarkers(string sql, out int markers)
        {
            markers = 0;
            var result = new StringBuilder(sql.Length + 16);
            char quote = '\0';
            var comment = false;
            for (var i = 0; i < sql.Length; i++)
            {
                var c = sql[i];
                if (comment)
                    comment = c != '\n';
                else if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                    comment = true;
                else if (c == '?')
                {
                    result.Append('$').Append(++markers);
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
