/*
 * Manages a car's OSAGO records, loaded with their InsuranceCompany. Deleting one first issues an
 * UPDATE on the owning car's row, then deletes the record and its "Osago" photocopies.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    public class OsagoDAO : AbstractDAO<Osago>
    {
        public OsagoDAO(UnitOfWorkBase context) : base(context)
        {
        }

        protected override IQueryable<Osago> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.InsuranceCompany);
            }
        }

        public List<Osago> Get(long car_Id)
        {
            return DbSetView.Where(x => x.Car.Id == car_Id).ToList();
        }

        public override void DeleteAndCommit(long id)
        {
            // First throws when no record has this id, so nothing is deleted in that case.
            var car_Id = DbSet.Where(x => x.Id == id).First().Car_Id;

            if (car_Id != null)
            {
                // Sets Number to its own value, so the car row gets an UPDATE while its data stays
                // the same; skipped when the record has no car.
                _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Id = {0}", car_Id.Value);
            }

            base.DeleteAndCommit(id);

            // Photocopies are matched by the deleted record's id and the type name "Osago".
            var photocopies = _unitOfWork.DbSet<Photocopy>().Where(x => x.Object_Id == id && x.ObjectType == "Osago").ToList();
            foreach (var item in photocopies)
            {
                _unitOfWork.DbSet<Photocopy>().Remove(item);
            }

            _unitOfWork.SaveChanges();
        }
    }
}
