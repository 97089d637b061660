/*
 * Wraps an Entity Framework DbContext: entity sets and saves pass straight through, while raw SQL
 * goes through Run. Run opens the context's connection if needed, joins its current transaction,
 * binds each {n} as a parameter @pn, and sends the command through EF's interception dispatcher.
 * Materialize and ConvertValue then map the rows onto T. BuildQueryString instead writes the
 * values into the text as literals through ToLiteral. Dispose disposes the context it was given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Unit of work over the generated database context: entity sets, one SaveChanges for all
    /// pending changes, and raw SQL whose {n} placeholders become the parameters @p0, @p1, ...
    /// </summary>
    public abstract class UnitOfWorkBase : IDisposable
    {
        protected readonly DbContext _context;

        protected UnitOfWorkBase(DbContext context)
        {
            _context = context;
        }

        public DbSet<T> DbSet<T>() where T : class
        {
            return _context.Set<T>();
        }

        public int SaveChanges()
        {
            return _context.SaveChanges();
        }

        /// <summary>
        /// Saves without the entity validation that SaveChanges runs first.
        /// </summary>
        public int SaveChangesWithoutCheck()
        {
            // The flag is restored in finally, so a failing save does not leave validation off for
            // later SaveChanges calls on the same context.
            var validate = _context.Configuration.ValidateOnSaveEnabled;
            _context.Configuration.ValidateOnSaveEnabled = false;
            try
            {
                return _context.SaveChanges();
            }
            finally
            {
                _context.Configuration.ValidateOnSaveEnabled = validate;
            }
        }

        /// <summary>
        /// Runs a query; {n} in the text is bound to parameters[n] (null as NULL). Columns map to
        /// the properties of T by name, unselected properties keep their defaults; a scalar T takes
        /// the first column. Without parameters the text runs as it is.
        /// </summary>
        public IEnumerable<T> ExecuteQuery<T>(string sql, params object[] parameters)
        {
            // Rows are copied into a list inside Run because Run closes a connection it opened as
            // soon as the delegate returns, so lazy reading would find it closed.
            return Run(sql, parameters, command =>
            {
                var result = new List<T>();
                using (var reader = DbInterception.Dispatch.Command.Reader(command, InterceptionContext()))
                    while (reader.Read())
                        result.Add(Materialize<T>(reader));
                return result;
            });
        }

        /// <summary>
        /// With no parameters Run skips String.Format, so braces in this text need no doubling.
        /// </summary>
        public IEnumerable<T> ExecuteQueryWithoutBuildQuery<T>(string sql)
        {
            return ExecuteQuery<T>(sql);
        }

        /// <summary>
        /// Runs a statement that returns no rows, bound like ExecuteQuery, in the context's
        /// transaction when one is open.
        /// </summary>
        public int ExecuteCommand(string sql, params object[] parameters)
        {
            return Run(sql, parameters, command => DbInterception.Dispatch.Command.NonQuery(command, InterceptionContext()));
        }

        /// <summary>
        /// Writes the values into the text as SQL literals in place of {n}.
        /// </summary>
        public string BuildQueryString(string sql, params object[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
                return sql;
            // Example: ("Name = {0} AND Id = {1}", "O'Neil", 5) gives Name = N'O''Neil' AND Id =
            // 5.
            return String.Format(sql, parameters.Select(ToLiteral).ToArray());
        }

        public void Dispose()
        {
            _context.Dispose();
        }

        private TResult Run<TResult>(string sql, object[] parameters, Func<DbCommand, TResult> execute)
        {
            var connection = _context.Database.Connection;
            // Only a connection this call opened is closed afterwards; one already open, as for a
            // context transaction, stays open.
            var opened = connection.State != ConnectionState.Open;
            if (opened)
                connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    // Without the context's transaction the command would run outside it.
                    var transaction = _context.Database.CurrentTransaction;
                    if (transaction != null)
                        command.Transaction = transaction.UnderlyingTransaction;
                    parameters = parameters ?? new object[0];
                    var names = new object[parameters.Length];
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        // ADO.NET needs DBNull.Value, not null, to send SQL NULL.
                        parameter.Value = parameters[i] ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                        names[i] = parameter.ParameterName;
                    }
                    // Example: "Id = {0}" with one value becomes "Id = @p0"; when parameters are
                    // given, literal braces must be doubled or String.Format throws
                    // FormatException.
                    command.CommandText = parameters.Length == 0 ? sql : String.Format(sql, names);
                    return execute(command);
                }
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
        }

        private DbCommandInterceptionContext InterceptionContext()
        {
            return new DbCommandInterceptionContext().WithDbContext(_context);
        }

        private static T Materialize<T>(DbDataReader reader)
        {
            var type = typeof(T);
            // Nullable types such as int? are unwrapped so they count as scalars too.
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(string) || underlying == typeof(decimal)
                || underlying == typeof(DateTime) || underlying == typeof(Guid))
                return (T)ConvertValue(reader.GetValue(0), type);

            var item = Activator.CreateInstance<T>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var name = reader.GetName(i);
                // When two columns share a name, compared ignoring case, as SELECT * over a join
                // can give, the first one fills the property; columns without a writable property
                // are skipped.
                if (!seen.Add(name))
                    continue;
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite)
                    property.SetValue(item, ConvertValue(reader.GetValue(i), property.PropertyType));
            }
            return item;
        }

        private static object ConvertValue(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            // NULL gives the default of a plain value type, such as 0 or false, and null for
            // reference and nullable types.
            if (value == null || value is DBNull)
                return type.IsValueType && underlying == type ? Activator.CreateInstance(type) : null;
            if (underlying.IsInstanceOfType(value))
                return value;
            // Enums are built from their stored number, so a column value 2 gives the member whose
            // value is 2.
            if (underlying.IsEnum)
                return Enum.ToObject(underlying, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (underlying == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (underlying == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : Guid.Parse(value.ToString());
            // Only "1" or "true" in any case is true; any other text, such as "0" or "yes", is
            // false.
            if (underlying == typeof(bool) && value is string)
                return (string)value == "1" || String.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase);
            // Other cases convert through IConvertible, for example a long 5 into an int; a value
            // too large for the target throws OverflowException.
            return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        private static object ToLiteral(object value)
        {
            if (value == null || value is DBNull)
                return "NULL";
            // Single quotes are doubled so the text stays one literal; the N prefix makes it
            // Unicode.
            if (value is string)
                return "N'" + ((string)value).Replace("'", "''") + "'";
            // Dates keep millisecond precision; finer ticks are dropped.
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            // DateTime and enums are tested above because both implement IFormattable, where an
            // enum would give its name; numbers use the invariant culture, so 1.5 never becomes
            // 1,5.
            if (value is IFormattable)
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return "N'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}
