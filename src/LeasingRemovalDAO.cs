/*
 * Deletes a leasing removal and finds one by leasing. Before the base delete and commit, it loads
 * the removal's leasing and car through LeasingDAO, then updates the car row by writing its Number
 * back unchanged.
 */
using System;
using System.Data.Entity;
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
            // First throws if no removal has this id, so nothing is updated or deleted.
            var leasingId = DbSet.Where(x => x.Id == id).First().Leasing_Id;
            if (leasingId.HasValue)
            {
                var carId = new LeasingDAO(_unitOfWork).GetByIdWithCar(leasingId.Value).Car.Id;
                _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Id = {0}", carId);
            }
            base.DeleteAndCommit(id);
        }

        public LeasingRemoval GetByLeasingId(long leasingId)
        { 
            var leasing = _unitOfWork.DbSet<Leasing>().Include(x => x.LeasingRemoval).SingleOrDefault(x => x.Id == leasingId);
            // A missing leasing gives null; otherwise LeasingDAO.GetCurrentRemoval picks from the
            // included removals.
            return leasing == null ? null : LeasingDAO.GetCurrentRemoval(leasing);
        }
    }
}
