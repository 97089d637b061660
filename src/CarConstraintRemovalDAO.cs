/*
 * Overrides the base query so each CarConstraintRemoval comes back with its CarConstraint and that
 * constraint's CarConstraintCarConstraintType collection, all loaded in one query.
 */
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarConstraintRemovalDAO : AbstractDAO<CarConstraintRemoval>
	{
        public CarConstraintRemovalDAO(UnitOfWorkBase context)
			: base(context)
		{
		}

        protected override IQueryable<CarConstraintRemoval> DbSetView
        {
            get
            {
                return DbSet
                    .Include(x => x.CarConstraint)
                    .Include(x => x.CarConstraint.CarConstraintCarConstraintType);
            }
        }
	}
}
