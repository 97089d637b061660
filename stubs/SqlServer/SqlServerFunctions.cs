// SQL Server stand-in: SQL Server behaviour that SQLite lacks, registered for every SQLite connection.
using System;
using System.Data.SQLite;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlServerFunctions
    {
        public const string RightName = "TSQL_RIGHT";
        public const string CastIntName = "TSQL_CAST_INT";
        public const string CastDateTimeName = "TSQL_CAST_DATETIME";
        private static readonly DateTime DayZero = new DateTime(1900, 1, 1);
        private static readonly Regex DatePattern = new Regex(@"^\d{4}-\d{2}-\d{2}");

        private static bool registered;

        public static void Register()
        {
            if (registered)
                return;
            SQLiteFunction.RegisterFunction(typeof(CaseInsensitiveCollation));
            SQLiteFunction.RegisterFunction(typeof(Concat));
            SQLiteFunction.RegisterFunction(typeof(Right));
            SQLiteFunction.RegisterFunction(typeof(Year));
            SQLiteFunction.RegisterFunction(typeof(Month));
            SQLiteFunction.RegisterFunction(typeof(DateFromParts));
            SQLiteFunction.RegisterFunction(typeof(GetDate));
            SQLiteFunction.RegisterFunction(typeof(Len));
            SQLiteFunction.RegisterFunction(typeof(DateAdd));
            SQLiteFunction.RegisterFunction(typeof(IsNumeric));
            SQLiteFunction.RegisterFunction(typeof(Like));
            SQLiteFunction.RegisterFunction(typeof(CastInt));
            SQLiteFunction.RegisterFunction(typeof(CastDateTime));
            registered = true;
        }

        /// <summary>
        /// Case-insensitive, accent-sensitive comparison of text columns, for Cyrillic as well.
        /// </summary>
        [SQLiteFunction(Name = TSqlTranslator.Collation, FuncType = FunctionType.Collation)]
        private class CaseInsensitiveCollation : SQLiteFunction
        {
            public override int Compare(string param1, string param2)
            {
                return String.Compare(param1, param2, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// CONCAT(a, b, ...): the values as text, NULL as empty text.
        /// </summary>
        [SQLiteFunction(Name = "CONCAT", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class Concat : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return String.Concat(args.Select(Text));
            }
        }

        /// <summary>
        /// RIGHT(text, n): the last n characters.
        /// </summary>
        [SQLiteFunction(Name = RightName, Arguments = 2, FuncType = FunctionType.Scalar)]
        private class Right : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] is DBNull)
                    return DBNull.Value;
                var text = Text(args[0]);
                // A NULL length makes Convert.ToInt32 throw InvalidCastException here, while SQL
                // Server's RIGHT returns NULL.
                var length = Math.Min(Convert.ToInt32(args[1]), text.Length);
                return text.Substring(text.Length - length);
            }
        }

        /// <summary>
        /// YEAR(date).
        /// </summary>
        [SQLiteFunction(Name = "YEAR", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class Year : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return args[0] is DBNull ? (object)DBNull.Value : Date(args[0]).Year;
            }
        }

        /// <summary>
        /// MONTH(date).
        /// </summary>
        [SQLiteFunction(Name = "MONTH", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class Month : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return args[0] is DBNull ? (object)DBNull.Value : Date(args[0]).Month;
            }
        }

        /// <summary>
        /// DATEFROMPARTS(year, month, day).
        /// </summary>
        [SQLiteFunction(Name = "DATEFROMPARTS", Arguments = 3, FuncType = FunctionType.Scalar)]
        private class DateFromParts : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return args.Any(x => x is DBNull) ? (object)DBNull.Value : Stored(new DateTime(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), Convert.ToInt32(args[2])));
            }
        }

        /// <summary>
        /// GETDATE(): now, in the form the provider stores dates in.
        /// </summary>
        [SQLiteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private class GetDate : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return Stored(DateTime.Now);
            }
        }

        /// <summary>
        /// LEN(text): the length without trailing spaces.
        /// </summary>
        [SQLiteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class Len : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return args[0] is DBNull ? (object)DBNull.Value : Text(args[0]).TrimEnd(' ').Length;
            }
        }

        /// <summary>
        /// DATEADD('year' | 'month' | 'day' | 'second', n, date).
        /// </summary>
        [SQLiteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        private class DateAdd : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[2] is DBNull)
                    return DBNull.Value;
                var date = Date(args[2]);
                var n = Convert.ToInt32(args[1]);
                switch (Text(args[0]).ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": date = date.AddYears(n); break;
                    case "month": case "mm": case "m": date = date.AddMonths(n); break;
                    case "second": case "ss": case "s": date = date.AddSeconds(n); break;
                    // Any other datepart, such as hour or week, adds days here, unlike SQL Server,
                    // which adds that unit and rejects unknown names.
                    default: date = date.AddDays(n); break;
                }
                return Stored(date);
            }
        }

        /// <summary>
        /// ISNUMERIC(text): 1 when the text is a number.
        /// </summary>
        [SQLiteFunction(Name = "ISNUMERIC", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class IsNumeric : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                decimal number;
                return !(args[0] is DBNull) && Decimal.TryParse(Text(args[0]), NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? 1 : 0;
            }
        }

        /// <summary>
        /// CAST(value AS int): a date gives its day number from 1900-01-01, rounded to the nearest day.
        /// </summary>
        [SQLiteFunction(Name = CastIntName, Arguments = 1, FuncType = FunctionType.Scalar)]
        private class CastInt : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                var value = args[0];
                if (value is DBNull || value is long)
                    return value;
                if (value is string text && DatePattern.IsMatch(text))
                    return (long)Math.Floor((Date(text) - DayZero).TotalDays + 0.5);
                // Text such as '12.5' is truncated to 12 here, while SQL Server's CAST of that
                // varchar to int fails with a conversion error.
                return (long)Math.Truncate(string.IsNullOrWhiteSpace(Text(value)) ? 0 : Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// CAST(value AS DateTime): a number is a day number from 1900-01-01 (whole days, as T-SQL's AVG of int gives).
        /// </summary>
        [SQLiteFunction(Name = CastDateTimeName, Arguments = 1, FuncType = FunctionType.Scalar)]
        private class CastDateTime : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                var value = args[0];
                if (value is DBNull)
                    return value;
                // Numbers lose their fraction, so 1.5 gives the start of day 1 here, while SQL
                // Server keeps the half day as 12:00.
                return Stored(value is string ? Date(value) : DayZero.AddDays(Math.Truncate(Convert.ToDouble(value, CultureInfo.InvariantCulture))));
            }
        }

        /// <summary>
        /// text LIKE pattern as SQL Server reads it: % and _, the classes [abc], [a-z] and [^abc], and case
        /// ignored, Cyrillic included.
        /// </summary>
        [SQLiteFunction(Name = "LIKE", Arguments = 2, FuncType = FunctionType.Scalar)]
        private class Like : SQLiteFunction
        {
            private static readonly ConcurrentDictionary<string, Regex> patterns = new ConcurrentDictionary<string, Regex>();

            public override object Invoke(object[] args)
            {
                if (args[0] is DBNull || args[1] is DBNull)
                    return DBNull.Value;
                var regex = patterns.GetOrAdd(Text(args[0]), pattern => new Regex("^" + Regex.Replace(pattern, @"\[\^?[^\]]*\]|%|_|[^%_\[]+|\[",
                    m => m.Value == "%" ? ".*" : m.Value == "_" ? "." : m.Value.StartsWith("[") && m.Value.Length > 1 ? m.Value : Regex.Escape(m.Value)) + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant));
                return regex.IsMatch(Text(args[1])) ? 1 : 0;
            }
        }

        private static string Stored(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.');
        }

        private static string Text(object value)
        {
            return value is DBNull || value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static DateTime Date(object value)
        {
            return value is DateTime ? (DateTime)value : DateTime.Parse(Text(value), CultureInfo.InvariantCulture);
        }
    }
}
