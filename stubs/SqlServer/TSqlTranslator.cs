// SQL Server stand-in: turns the T-SQL that the project's code and schema use into SQLite. It covers only the
// constructs that SQL uses; the text EF generates for SQLite passes through unchanged.
using System.Collections.Generic;
using System.Linq;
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
        private static readonly Regex Cast = new Regex(@"\bCAST\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex CastType = new Regex(@"^(.*)\s+AS\s+(int|datetime)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex Right = new Regex(@"\bRIGHT\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex DateLiteral = new Regex(@"'(\d{4}-\d{2}-\d{2})T(\d{2}:\d{2}:\d{2})(?:(\.\d*[1-9])0*|\.0+)?'");
        private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(\(|\d+)", RegexOptions.IgnoreCase);
        private static readonly Regex DateAdd = new Regex(@"\bDATEADD\s*\(\s*(\w+)\s*,", RegexOptions.IgnoreCase);
        private static readonly Regex UpdateFrom = new Regex(@"^\s*UPDATE\s+(\w+)\s+SET\s+(.*?)\s+FROM\s+(\w+)\s+(\w+)\s+JOIN\s+(.*?)\s+ON\s+(.*?)\s+WHERE\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex NoLock = new Regex(@"(\bWITH\s*)?\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex RightJoin = new Regex(@"\bFROM\s+(\[?\w+\]?(?:\s+(?:AS\s+)?\w+)?)\s+RIGHT\s+(?:OUTER\s+)?JOIN\s+(\[?\w+\]?(?:\s+(?:AS\s+)?\w+)?)\s+ON\b", RegexOptions.IgnoreCase);
        private static readonly Regex NumberBeforeKeyword = new Regex(@"(?<![\w.@])(\d+)(AND|OR|ORDER)\b", RegexOptions.IgnoreCase);
        private static readonly Regex Unicode = new Regex(@"(?<![\w'])N'");
        private static readonly Regex IdentityInsert = new Regex(@"\bSET\s+IDENTITY_INSERT\s+\S+\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);
        private static readonly Regex Identity = new Regex(@"\b(big)?int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*NOT\s+NULL\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        private static readonly Regex Text = new Regex(@"\b(n?varchar|n?char|n?text)\b(\s*\(\s*(\d+|max)\s*\))?", RegexOptions.IgnoreCase);
        private static readonly Regex CreateTable = new Regex(@"\bCREATE\s+TABLE\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
        private static readonly Regex Trigger = new Regex(@"\bCREATE\s+TRIGGER\s+\[?(\w+)\]?\s+ON\s+\[?(\w+)\]?\s+AFTER\s+([\w\s,]+?)\s+AS\s+(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Inserted = new Regex(@"\(\s*SELECT\s+\[?Id\]?\s+FROM\s+inserted\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex RowVersion = new Regex(@"\[?(\w+)\]?\s+rowversion\s+NOT\s+NULL", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rewrites a query or statement; calls of the schema's inline functions are expanded.
        /// </summary>
        public static string Translate(string sql, IDictionary<string, InlineFunction> functions)
        {
            sql = WithoutSchema(sql);
            // UPDATE alias SET ... FROM table alias JOIN source ON ... WHERE ... takes SQLite's form.
            var update = UpdateFrom.Match(sql);
            if (update.Success && update.Groups[1].Value == update.Groups[4].Value)
                sql = "UPDATE " + update.Groups[3].Value + " AS " + update.Groups[1].Value + " SET " + update.Groups[2].Value + " FROM " + update.Groups[5].Value
                    + " WHERE (" + update.Groups[6].Value + ") AND (" + update.Groups[7].Value + ")";
            sql = InlineFunction.ExpandCalls(sql, functions);
            sql = IsNull.Replace(sql, "IFNULL(");
            sql = WithCasts(sql);
            // The date part of DATEADD is a word in T-SQL and a text for the function that stands in for it.
            sql = DateAdd.Replace(sql, "DATEADD('$1',");
            // RIGHT is a keyword in SQLite (RIGHT JOIN), so the function goes by another name.
            sql = Right.Replace(sql, SqlServerFunctions.RightName + "(");
            sql = Unicode.Replace(sql, "'");
            sql = NoLock.Replace(sql, "");
            // SQLite has no RIGHT JOIN: FROM a RIGHT JOIN b ON ... is FROM b LEFT JOIN a ON ...
            sql = RightJoin.Replace(sql, "FROM $2 LEFT JOIN $1 ON");
            // T-SQL reads "1=1AND" as "1=1 AND" (also OR, ORDER); SQLite needs the space.
            sql = NumberBeforeKeyword.Replace(sql, "$1 $2");
            sql = WithLimits(sql);
            sql = Syntax.StringConcatenation(sql);
            // SQLite takes explicit ids in an INSERT without being asked.
            sql = IdentityInsert.Replace(sql, "");
            // Date literals take the form the provider stores dates in ("yyyy-MM-dd HH:mm:ss" and the
            // fraction without trailing zeros), so that they compare as text.
            return DateLiteral.Replace(sql, "'$1 $2$3'");
        }

        /// <summary>
        /// SELECT TOP(n) ... becomes SELECT ... LIMIT n, the LIMIT at the end of the SELECT's own
        /// brackets (or of the statement).
        /// </summary>
        private static string WithLimits(string sql)
        {
            for (var match = Top.Match(sql); match.Success; match = Top.Match(sql))
            {
                var end = Syntax.EndOfScope(sql, match.Index);
                var limit = match.Groups[2].Value;
                var rest = match.Index + match.Length;
                if (limit == "(")
                {
                    var close = Syntax.Closing(sql, rest - 1);
                    limit = sql.Substring(rest - 1, close - rest + 2);
                    rest = close + 1;
                }
                sql = sql.Substring(0, match.Index) + "SELECT" + match.Groups[1].Value + " " + sql.Substring(rest, end - rest).TrimEnd()
                    + " LIMIT " + limit + " " + sql.Substring(end);
            }
            return sql;
        }

        /// <summary>
        /// CAST(x AS int) and CAST(x AS DateTime) go to functions that convert between dates and day numbers as T-SQL does;
        /// the inner casts first, from the end of the text.
        /// </summary>
        private static string WithCasts(string sql)
        {
            foreach (var match in Cast.Matches(sql).Cast<Match>().Reverse())
            {
                var close = Syntax.Closing(sql, match.Index + match.Length - 1);
                var cast = CastType.Match(sql.Substring(match.Index + match.Length, close - match.Index - match.Length));
                if (cast.Success)
                    sql = sql.Substring(0, match.Index) + (cast.Groups[2].Value.ToLowerInvariant() == "int" ? SqlServerFunctions.CastIntName : SqlServerFunctions.CastDateTimeName)
                        + "(" + cast.Groups[1].Value + ")" + sql.Substring(close + 1);
            }
            return sql;
        }

        /// <summary>
        /// Drops the schema name dbo from the names of the text.
        /// </summary>
        public static string WithoutSchema(string sql)
        {
            return Dbo.Replace(sql, "");
        }

        /// <summary>
        /// Rewrites one batch of the schema script.
        /// </summary>
        public static string TranslateBatch(string batch, IDictionary<string, InlineFunction> functions)
        {
            batch = Translate(batch, functions);
            var trigger = Trigger.Match(batch);
            if (trigger.Success)
            {
                // A trigger over the rows in inserted: one SQLite trigger for each event, row by row.
                var statement = Inserted.Replace(trigger.Groups[4].Value, "(NEW.[Id])");
                return string.Concat(trigger.Groups[3].Value.Split(',').Select(e => e.Trim()).Select(e => string.Format(
                    "CREATE TRIGGER [{0}_{1}] AFTER {1} ON [{2}] FOR EACH ROW BEGIN {3}; END;\n", trigger.Groups[1].Value, e.ToUpperInvariant(), trigger.Groups[2].Value, statement)));
            }
            var table = CreateTable.Match(batch);
            if (!table.Success)
                return batch;
            batch = Identity.Replace(batch, "INTEGER PRIMARY KEY AUTOINCREMENT");
            batch = Text.Replace(batch, m => m.Groups[1].Value + (m.Groups[3].Value.ToLower() == "max" ? "" : m.Groups[2].Value) + " COLLATE " + Collation);
            var rowVersion = RowVersion.Match(batch);
            if (!rowVersion.Success)
                return batch;
            // rowversion: a number from one counter of the database, set anew after every insert and update of the row.
            batch = RowVersion.Replace(batch, "[$1] INTEGER NOT NULL DEFAULT 0").TrimEnd().TrimEnd(';') + ";\n"
                + "CREATE TABLE IF NOT EXISTS [__RowVersion] ([Value] INTEGER NOT NULL);\n"
                + "INSERT INTO [__RowVersion] SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM [__RowVersion]);\n";
            foreach (var action in new[] { "INSERT", "UPDATE" })
                batch += string.Format("CREATE TRIGGER [{0}_{1}_{2}] AFTER {2} ON [{0}] BEGIN UPDATE [__RowVersion] SET [Value] = [Value] + 1; "
                    + "UPDATE [{0}] SET [{1}] = (SELECT [Value] FROM [__RowVersion]) WHERE rowid = NEW.rowid; END;\n",
                    table.Groups[1].Value, rowVersion.Groups[1].Value, action);
            return batch;
        }
    }
}
