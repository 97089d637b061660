/*
 * Keeps an in-memory copy of every AggregateDocumentType, sorted by Name, and answers reads from
 * that copy instead of the database. The first use of DbSetView fills the cache through Load, and
 * a later call to Load re-reads the whole table.
 */
using IS.DaldeNia.Platform.DAL.Common.Common.Interface;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace IS.DaldeNia.DAL.Registration
{
    public class AggregateDocumentTypeDAO : AbstractDAO<AggregateDocumentType>, IChacheDAO
    {
        public void Load()
        {
            _list = DbSet
                            .OrderBy(x => x.Name)
                            .ToList();
        }

        protected override IQueryable<AggregateDocumentType> DbSetView
        {
            get
            {
                // The cache is filled only on first use, so later database changes are not seen
                // until Load runs again.
                if (_list == null)
                    Load();

                return _list.AsQueryable();
            }
        }

        public override List<AggregateDocumentType> GetAll()
        {
            return DbSetView.ToList();
        }

        /// <summary>
        /// The match runs in memory, so it is exact and case-sensitive; null comes back when no
        /// name matches.
        /// </summary>
        public AggregateDocumentType GetByName(string name)
        {
            return DbSetView
                .Where(x => x.Name == name)
                .FirstOrDefault();
        }

        public AggregateDocumentTypeDAO(UnitOfWorkBase context) : base(context)
        {
         
        }
    }
}
