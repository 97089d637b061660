// SQL Server stand-in: an inline table-valued function of the schema (CREATE FUNCTION ... RETURNS TABLE AS RETURN
// (SELECT ...)), or a procedure that is one SELECT (CREATE PROCEDURE ... AS SELECT ...). SQLite has neither, so a
// call (EXEC for a procedure) is expanded in place into the SELECT with the arguments put in for the parameters,
// DEFAULT arguments included: what SQL Server itself does with an inline function.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public class InlineFunction
    {
        private static readonly Regex Header = new Regex(@"\bCREATE\s+FUNCTION\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex Returns = new Regex(@"^\s*RETURNS\s+TABLE\s+AS\s+RETURN\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex Scalar = new Regex(@"^\s*RETURNS\s+\w+\s*(\([^)]*\))?\s+AS\s+BEGIN\s+RETURN\s*(.*?);?\s*END\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex OuterApply = new Regex(@"\bOUTER\s+APPLY\s+\[?(\w+)\]?\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex Parameter = new Regex(@"^\s*@(\w+)\s+[^=]+?(?:=\s*(.+))?$", RegexOptions.Singleline);
        private static readonly Regex Variable = new Regex(@"@(\w+)");
        private static readonly Regex Procedure = new Regex(@"\bCREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s+(.*?)\bAS\s+(SELECT\b.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Exec = new Regex(@"^\s*EXEC(?:UTE)?\s+\[?(\w+)\]?\s*(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// True for a procedure, called with EXEC.
        /// </summary>
        public bool IsProcedure { get; private set; }

        /// <summary>
        /// True for a scalar function: a call stands for its one value.
        /// </summary>
        public bool IsScalar { get; private set; }

        public string Name { get; private set; }

        private List<KeyValuePair<string, string>> parameters;
        private string body;

        /// <summary>
        /// Reads a CREATE FUNCTION batch; null when the batch is something else.
        /// </summary>
        public static InlineFunction Parse(string batch)
        {
            batch = TSqlTranslator.WithoutSchema(batch);
            var procedure = Procedure.Match(batch);
            if (procedure.Success)
                return new InlineFunction
                {
                    Name = procedure.Groups[1].Value,
                    IsProcedure = true,
                    parameters = Parameters(procedure.Groups[2].Value),
                    body = procedure.Groups[3].Value
                };
            var header = Header.Match(batch);
            if (!header.Success)
                return null;
            var open = header.Index + header.Length - 1;
            var close = Syntax.Closing(batch, open);
            var returns = Returns.Match(batch.Substring(close + 1));
            var scalar = Scalar.Match(batch.Substring(close + 1));
            if (scalar.Success)
                return new InlineFunction
                {
                    Name = header.Groups[1].Value,
                    IsScalar = true,
                    parameters = Parameters(batch.Substring(open + 1, close - open - 1)),
                    body = scalar.Groups[2].Value
                };
            if (!returns.Success)
                throw new NotSupportedException("Only inline table-valued and one-expression scalar functions are supported: " + header.Groups[1].Value);
            var bodyOpen = close + returns.Length;
            return new InlineFunction
            {
                Name = header.Groups[1].Value,
                parameters = Parameters(batch.Substring(open + 1, close - open - 1)),
                body = batch.Substring(bodyOpen + 1, Syntax.Closing(batch, bodyOpen) - bodyOpen - 1)
            };
        }

        private static List<KeyValuePair<string, string>> Parameters(string list)
        {
            return Syntax.SplitArguments(list)
                .Select(p => Parameter.Match(p))
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value.Trim() : "NULL"))
                .ToList();
        }

        /// <summary>
        /// Replaces an EXEC of one of the procedures, and every call of one of the functions in sql, by its SELECT.
        /// </summary>
        public static string ExpandCalls(string sql, IDictionary<string, InlineFunction> functions)
        {
            if (functions.Count == 0)
                return sql;
            var exec = Exec.Match(sql);
            InlineFunction procedure;
            // EXEC arguments are matched to parameters by position only. SQL Server also accepts
            // @name = value arguments, which this stub does not match by name.
            if (exec.Success && functions.TryGetValue(exec.Groups[1].Value, out procedure) && procedure.IsProcedure)
                sql = procedure.Expand(Syntax.SplitArguments(exec.Groups[2].Value));
            // OUTER APPLY f(...) alias: each alias.Column becomes a subquery of one row of f, which may
            // refer to the outer row (SQLite has no lateral joins).
            for (var apply = OuterApply.Match(sql); apply.Success && functions.ContainsKey(apply.Groups[1].Value); apply = OuterApply.Match(sql))
            {
                var close = Syntax.Closing(sql, apply.Index + apply.Length - 1);
                var text = apply.Groups[1].Value + sql.Substring(apply.Index + apply.Length - 1, close - (apply.Index + apply.Length - 1) + 1);
                var alias = Regex.Match(sql.Substring(close + 1), @"^\s+(?:AS\s+)?\[?(\w+)\]?");
                var name = alias.Groups[1].Value;
                sql = sql.Substring(0, apply.Index) + sql.Substring(close + 1 + alias.Length);
                // In SQL Server, OUTER APPLY of a function that returns several rows repeats the
                // outer row for each one. Here each column reference reads only the first row
                // (LIMIT 1), and with no rows it gives NULL, as OUTER APPLY does.
                sql = Regex.Replace(sql, @"\b" + name + @"\.\[?(\w+)\]?", m => "(SELECT q.[" + m.Groups[1].Value + "] FROM " + text + " q LIMIT 1)");
            }
            var call = new Regex(@"(?<![\w@.])\[?(" + String.Join("|", functions.Values.Where(f => !f.IsProcedure).Select(f => f.Name)) + @")\]?\s*\(", RegexOptions.IgnoreCase);
            for (var match = call.Match(sql); match.Success; match = call.Match(sql))
            {
                var open = match.Index + match.Length - 1;
                var close = Syntax.Closing(sql, open);
                var arguments = Syntax.SplitArguments(sql.Substring(open + 1, close - open - 1));
                var expanded = functions[match.Groups[1].Value].Expand(arguments);
                if (functions[match.Groups[1].Value].IsScalar)
                    expanded = "SELECT " + expanded;
                sql = sql.Substring(0, match.Index) + "(" + expanded + ")" + sql.Substring(close + 1);
            }
            return sql;
        }

        private string Expand(IList<string> arguments)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < parameters.Count; i++)
            {
                if (i >= arguments.Count && !IsProcedure)
                    throw new InvalidOperationException("An insufficient number of arguments were supplied for the function " + Name + ".");
                var argument = i < arguments.Count ? arguments[i].Trim() : "DEFAULT";
                values[parameters[i].Key] = "(" + (argument.Equals("DEFAULT", StringComparison.OrdinalIgnoreCase) ? parameters[i].Value : argument) + ")";
            }
            return Variable.Replace(body, m => values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] : m.Value);
        }
    }

    /// <summary>
    /// Brackets and argument lists of SQL text, outside string literals.
    /// </summary>
    internal static class Syntax
    {
        public static int Closing(string sql, int open)
        {
            var depth = 0;
            for (var i = open; i < sql.Length; i++)
            {
                if (sql[i] == '\'')
                    i = sql.IndexOf('\'', i + 1);
                else if (sql[i] == '(')
                    depth++;
                else if (sql[i] == ')' && --depth == 0)
                    return i;
            }
            throw new FormatException("Unbalanced brackets in: " + sql);
        }

        /// <summary>
        /// Where the statement that starts at start ends: at the bracket that closes the one it
        /// stands in, at a semicolon outside brackets, or at the end of the text.
        /// </summary>
        public static int EndOfScope(string sql, int start)
        {
            var depth = 0;
            for (var i = start; i < sql.Length; i++)
            {
                if (sql[i] == '\'')
                    i = sql.IndexOf('\'', i + 1);
                else if (sql[i] == '(')
                    depth++;
                else if (sql[i] == ')' && depth-- == 0)
                    return i;
                else if (sql[i] == ';' && depth == 0)
                    return i;
            }
            return sql.Length;
        }

        private static readonly Regex TextCall = new Regex(@"\b(SUBSTRING|CONCAT|REPLACE|LEFT|TSQL_RIGHT|UPPER|LOWER|LTRIM|RTRIM|CAST\s*\(.*\bAS\s+N?VARCHAR)\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// A + next to a string literal or a call that gives text concatenates: it becomes ||.
        /// </summary>
        public static string StringConcatenation(string sql)
        {
            var result = new StringBuilder(sql);
            for (var i = sql.Length - 1; i >= 0; i--)
            {
                if (sql[i] != '+' || InLiteral(sql, i))
                    continue;
                var before = sql.Substring(0, i).TrimEnd();
                var after = sql.Substring(i + 1).TrimStart();
                // SQL Server decides by operand type that + joins strings. Here only a + next to a
                // literal or one of the listed text calls becomes ||, so a + between two text
                // columns stays an addition.
                if (before.EndsWith("'") || after.StartsWith("'") || EndsWithTextCall(before) || TextCall.Match(after).Index == 0 && TextCall.IsMatch(after))
                {
                    result.Remove(i, 1);
                    result.Insert(i, "||");
                }
            }
            return result.ToString();
        }

        private static bool EndsWithTextCall(string before)
        {
            if (!before.EndsWith(")"))
                return false;
            var depth = 0;
            for (var i = before.Length - 1; i >= 0; i--)
            {
                if (before[i] == ')')
                    depth++;
                else if (before[i] == '(' && --depth == 0)
                {
                    var call = before.Substring(0, i).TrimEnd();
                    var name = Regex.Match(call, @"(\w+)$").Value;
                    return TextCall.IsMatch(name + "(" + before.Substring(i + 1));
                }
            }
            return false;
        }

        private static bool InLiteral(string sql, int position)
        {
            var quotes = 0;
            for (var i = 0; i < position; i++)
                if (sql[i] == '\'')
                    quotes++;
            return quotes % 2 == 1;
        }

        public static List<string> SplitArguments(string list)
        {
            var result = new List<string>();
            if (list.Trim().Length == 0)
                return result;
            var depth = 0;
            var current = new StringBuilder();
            for (var i = 0; i < list.Length; i++)
            {
                var c = list[i];
                if (c == '\'')
                {
                    var end = list.IndexOf('\'', i + 1);
                    current.Append(list, i, end - i + 1);
                    i = end;
                    continue;
                }
                if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (c == ',' && depth == 0)
                {
                    result.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            result.Add(current.ToString());
            return result;
        }
    }
}
