// SQL Server stand-in: creates a SQLite database file from the project's T-SQL schema (src/Database/*.sql,
// copied beside the program as Database/*.sql), batch by batch. The inline functions of the schema are kept in
// the table __InlineFunctions and expanded where a command calls them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlServerDatabase
    {
        private static readonly ConcurrentDictionary<string, IDictionary<string, InlineFunction>> functions =
            new ConcurrentDictionary<string, IDictionary<string, InlineFunction>>();

        /// <summary>
        /// Creates the database file anew and returns its connection string.
        /// </summary>
        public static string Create(string path)
        {
            SqlServerFunctions.Register();
            foreach (var file in new[] { path, path + "-wal", path + "-shm" })
                File.Delete(file);
            var connectionString = new SQLiteConnectionStringBuilder
            {
                DataSource = path,
                ForeignKeys = true,
                JournalMode = SQLiteJournalModeEnum.Wal,
                BusyTimeout = 10000,
                BinaryGUID = false,
            }.ConnectionString;

            var folder = Path.Combine(AppContext.BaseDirectory, "Database");
            // Batches split only on a line holding GO alone, unlike sqlcmd, which also accepts a
            // repeat count such as GO 2.
            var batches = Directory.GetFiles(folder, "*.sql").OrderBy(f => f, StringComparer.Ordinal)
                .SelectMany(f => Regex.Split(File.ReadAllText(f), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                .Where(b => b.Trim().Length > 0)
                .ToList();
            var inline = batches.Select(InlineFunction.Parse).Where(f => f != null)
                .ToDictionary(f => f.Name, StringComparer.OrdinalIgnoreCase);
            functions[connectionString] = inline;

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                Execute(connection, "CREATE TABLE [__InlineFunctions] ([Name] TEXT, [Definition] TEXT)");
                foreach (var batch in batches)
                {
                    // An inline function batch is stored as text here rather than created as a
                    // database object, as SQL Server's CREATE FUNCTION would do; the dictionary
                    // above serves the translation of the other batches.
                    if (InlineFunction.Parse(batch) != null)
                        Execute(connection, "INSERT INTO [__InlineFunctions] VALUES (@p0, @p1)", InlineFunction.Parse(batch).Name, batch);
                    else
                        Execute(connection, TSqlTranslator.TranslateBatch(batch, inline));
                }
            }
            return connectionString;
        }

        /// <summary>
        /// The inline functions of the database the connection is open on.
        /// </summary>
        public static IDictionary<string, InlineFunction> Functions(DbConnection connection)
        {
            return functions.GetOrAdd(connection.ConnectionString, key =>
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT [Definition] FROM [__InlineFunctions]";
                    var definitions = new List<string>();
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            definitions.Add(reader.GetString(0));
                    return definitions.Select(InlineFunction.Parse).ToDictionary(f => f.Name, StringComparer.OrdinalIgnoreCase);
                }
            });
        }

        private static void Execute(SQLiteConnection connection, string sql, params object[] values)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }
    }
}
