/*
 * Reads the AggregateDocument rows that belong to one car operation. Load pulls them into the
 * context with AggregateType included and returns nothing. Get returns them as a list without any
 * includes.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class AggregateDocumentDAO : AbstractDAO<AggregateDocument>
    {
        public AggregateDocumentDAO(UnitOfWorkBase context)
			: base(context)
		{
		}

        /// <summary>
        /// The results are not returned; the loaded entities, with AggregateType joined in the same
        /// query, stay in the context for later reads through it.
        /// </summary>
        public void Load(long operation_Id)
        {
            DbSet
                .Where(x => x.CarOperation.Id == operation_Id)
                .Include(x => x.AggregateType)
                .Load();                                  
        }

        public List<AggregateDocument> Get(long operation_Id)
        {
            return DbSet
                .Where(x => x.CarOperation.Id == operation_Id).ToList();
        }
    }
}
