/*
 * Gives data access to leasing records of a temporary registration; its view query always includes
 * the related TempRegistrationOperation, so reads through that view return leasing records
 * together with their operation.
 */
namespace IS.DaldeNia.DAL.Registration
{
    using System.Data.Entity;
    using System.Linq;
    using IS.DaldeNia.Core.Data;
    using IS.DaldeNia.Platform.DAL.Common;

    public class TempRegistrationLeasingDAO : AbstractDAO<TempRegistrationLeasing>
    {
        //Navigation Property для Operation.
        protected override IQueryable<TempRegistrationLeasing> DbSetView { get { return DbSet.Include(x => x.TempRegistrationOperation); } }

        public TempRegistrationLeasingDAO(UnitOfWorkBase context)
            : base(context)
        {
        }
    }
}
