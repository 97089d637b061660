// SQL Server stand-in: rewrites the text of each command from T-SQL to SQLite just before it runs.
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;

namespace SqlServerStandIn
{
    public class TSqlCommandInterceptor : IDbCommandInterceptor
    {
        private static void Translate(DbCommand command)
        {
            command.CommandText = TSqlTranslator.Translate(command.CommandText, SqlServerDatabase.Functions(command.Connection));
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Translate(command);
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            Translate(command);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            Translate(command);
        }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }
}
