using System;
using System.Linq;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    public class LeasingRemovalDAO : AbstractDAO<LeasingRemoval>
    {
        public LeasingRemovalDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public override void DeleteAndCommit(long id)
        {
            var ldrId = DbSet.Where(x => x.Id == id).First().Leasing_Id;
            if (ldrId.HasValue)
            {
                var carId = new LeasingDAO(_unitOfWork).GetByIdWithCar(ldrId.Value).Car.Id;
                _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Id = {0}", carId);
            }
            base.DeleteAndCommit(id);
        }

        public LeasingRemoval GetByLeasingId(long leasingId)
        { 
            var removals = DbSet.Where(x => x.Leasing_Id == leasingId).ToList();
            return removals.FirstOrDefault(x => x.Inspectorate_Id == Current.Inspectorate_Id) ?? removals.FirstOrDefault();
        }
    }
}
