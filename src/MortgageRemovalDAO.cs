/*
 * Mortgage removal records whose default view query always eager-loads the related mortgage
 * operation and inspectorate.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.DAL.Common;
using System.Data.Entity;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class MortgageRemovalDAO : AbstractDAO<MortgageRemoval>
    {
        public MortgageRemovalDAO(UnitOfWorkBase context) : base(context) { }

        protected override IQueryable<MortgageRemoval> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.MortgageOperation).Include(x => x.Inspectorate);
            }
        }
    }
}
