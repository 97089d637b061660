// SQL Server stand-in: creates a SQLite database file from the project's T-SQL schema (src/Database/*.sql,
// copied beside the program as Database/*.sql), batch by batch.
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlServerDatabase
    {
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
            }.ConnectionString;

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                var folder = Path.Combine(AppContext.BaseDirectory, "Database");
                foreach (var file in Directory.GetFiles(folder, "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                    foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        if (batch.Trim().Length == 0)
                            continue;
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = TSqlTranslator.TranslateBatch(batch);
                            command.ExecuteNonQuery();
                        }
                    }
            }
            return connectionString;
        }
    }
}
