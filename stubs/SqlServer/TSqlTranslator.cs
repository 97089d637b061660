// SQL Server stand-in: turns the T-SQL that the project's code and schema use into SQLite. It covers only the
// constructs that SQL uses; the text EF generates for SQLite passes through unchanged.
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSqlTranslator
    {
        /// <summary>
        /// The collation of every text column: case-insensitive, like the program's database.
        /// </summary>
        public const string Collation = "Cyrillic_General_CI_AS";

        private static readonly Regex Dbo = new Regex(@"(\[dbo\]|\bdbo)\.", RegexOptions.IgnoreCase);
        private static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex DateLiteral = new Regex(@"'(\d{4}-\d{2}-\d{2})T(\d{2}:\d{2}:\d{2})(?:(\.\d*[1-9])0*|\.0+)?'");
        private static readonly Regex Identity = new Regex(@"\b(big)?int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*NOT\s+NULL\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        private static readonly Regex Text = new Regex(@"\b(n?varchar|n?char|n?text)\b(\s*\(\s*(\d+|max)\s*\))?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rewrites a query or statement.
        /// </summary>
        public static string Translate(string sql)
        {
            sql = Dbo.Replace(sql, "");
            sql = IsNull.Replace(sql, "IFNULL(");
            // Date literals take the form the provider stores dates in ("yyyy-MM-dd HH:mm:ss" and the
            // fraction without trailing zeros), so that they compare as text.
            return DateLiteral.Replace(sql, "'$1 $2$3'");
        }

        /// <summary>
        /// Rewrites one batch of the schema script.
        /// </summary>
        public static string TranslateBatch(string batch)
        {
            batch = Translate(batch);
            if (!Regex.IsMatch(batch, @"\bCREATE\s+TABLE\b", RegexOptions.IgnoreCase))
                return batch;
            batch = Identity.Replace(batch, "INTEGER PRIMARY KEY AUTOINCREMENT");
            return Text.Replace(batch, m => m.Groups[1].Value + (m.Groups[3].Value.ToLower() == "max" ? "" : m.Groups[2].Value) + " COLLATE " + Collation);
        }
    }
}
