using System.Linq;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Data Access Operation for Aggregate type
    /// </summary>
    public class AggregateTypeDAO : AbstractDAO<AggregateType>, IAggregateTypeDAO
    {
        /// <summary>
        /// constructor that initiates the DAO.
        /// </summary>
        /// <param name="context">Unit of work that caontains the generated database context.</param>
        public AggregateTypeDAO(UnitOfWorkBase context) : base(context) { }

        /// <summary>
        /// Load list of Aggregate types
        /// </summary>
        public void Load()
        {
            // Reads every aggregate type into memory in one query. Call this before any lookup, or
            // the view has no list to read from.
            _list = DbSet.ToList();
        }

        /// <summary>
        /// Override View definition
        /// </summary>
        protected override IQueryable<AggregateType> DbSetView
        {
            get
            {
                // Queries run over the in-memory list, not the database, so rows added after Load
                // stay hidden until Load is called again.
                return _list.AsQueryable();
            }
        }

        /// <summary>
        /// Get AggregateType by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns>Aggregate type</returns>
        public AggregateType GetByName(string name)
        {
            // Matching is exact and case-sensitive, and the first match wins. Returns null when no
            // type has that name.
            return DbSetView.FirstOrDefault(x => x.Name == name);
        }

    }
}
