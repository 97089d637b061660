// SQL Server stand-in: SQL Server behaviour that SQLite lacks, registered for every SQLite connection.
using System;
using System.Data.SQLite;
using System.Globalization;

namespace SqlServerStandIn
{
    public static class SqlServerFunctions
    {
        private static bool registered;

        public static void Register()
        {
            if (registered)
                return;
            SQLiteFunction.RegisterFunction(typeof(CaseInsensitiveCollation));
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
    }
}
