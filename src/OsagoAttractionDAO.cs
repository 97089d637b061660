/*
 * Manages OSAGO records linked to an attraction, each loaded together with its InsuranceCompany.
 * Deleting a record also removes the Photocopy rows tagged with its id and the type name
 * "OsagoAttraction", then saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    public class OsagoAttractionDAO : AbstractDAO<OsagoAttraction>
    {
        public OsagoAttractionDAO(UnitOfWorkBase context) : base(context)
        {
        }

        protected override IQueryable<OsagoAttraction> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.InsuranceCompany);
            }
        }

        public List<OsagoAttraction> Get(long attraction_Id)
        {
            // Returns an empty list when the attraction has no records.
            return DbSetView.Where(x => x.Attraction.Id == attraction_Id).ToList();
        }

        public override void DeleteAndCommit(long id)
        {
            try
            {
                // The record is deleted first; the photocopies are removed afterwards and saved by
                // the SaveChanges call below.
                base.DeleteAndCommit(id);

                var photocopies = _unitOfWork.DbSet<Photocopy>().Where(x => x.Object_Id == id && x.ObjectType == "OsagoAttraction").ToList();
                foreach (var item in photocopies)
                {
                    _unitOfWork.DbSet<Photocopy>().Remove(item);
                }

                _unitOfWork.SaveChanges();
            }
            catch (Exception e)
            {
                // Any failure in the deletion or the photocopy cleanup is rethrown with the
                // original as the inner exception.
                throw new Exception("Ошибка в методе DeleteAndCommit; ", e);
            }
        }
    }
}
