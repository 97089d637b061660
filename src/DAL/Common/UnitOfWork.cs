using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// Unit of work of the registration database.
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        /// <summary>
        /// The connection string, or "name=..." of one in the host's configuration; the host sets it.
        /// </summary>
        public static string ConnectionString { get; set; } = "name=DaldeNiaEntities";

        /// <param name="lazyLoadingEnabled">Whether navigation properties load on first access; the
        /// DAOs load what they need with Include.</param>
        public UnitOfWork(bool lazyLoadingEnabled) : base(new DaldeNiaEntities(ConnectionString))
        {
            _context.Configuration.LazyLoadingEnabled = lazyLoadingEnabled;
        }
    }
}
