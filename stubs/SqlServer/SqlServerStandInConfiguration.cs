// SQL Server stand-in (not SQL Server): the EF6 configuration that puts SQLite, through the EF6 provider of
// System.Data.SQLite, where the program's SQL Server database would be. Tests and the example set it once with
// DbConfiguration.SetConfiguration before the first unit of work.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace SqlServerStandIn
{
    public class SqlServerStandInConfiguration : DbConfiguration
    {
        public SqlServerStandInConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
            AddInterceptor(new TSqlCommandInterceptor());
            SqlServerFunctions.Register();
        }

        /// <summary>
        /// Opens the connection string the host gives as a SQLite connection.
        /// </summary>
        private class SQLiteConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                return new SQLiteConnection(nameOrConnectionString);
            }
        }
    }
}
