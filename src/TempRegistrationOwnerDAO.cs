/*
 * Data access for temporary registration owners, scoped to an inspectorate, where only records
 * with IsActive set count as current. Every read goes through DbSetView, which includes the
 * Inspectorate. Deactivation clears IsActive and commits rather than removing the row.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.DAL.Registration
{
    public class TempRegistrationOwnerDAO:AbstractDAO<TempRegistrationOwner>
    {
        public TempRegistrationOwnerDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected override IQueryable<TempRegistrationOwner> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.Inspectorate);
            }
        }

        /// <summary>
        /// Exact match on name, address and inspectorate among active owners; returns null if none
        /// is found.
        /// </summary>
        public TempRegistrationOwner GetTempRegistrationOwnerByNameAndInspectorate(string name, string address, long inspId)
        {
            return DbSetView
                .FirstOrDefault(x => x.Name == name && x.Address == address && x.Inspectorate_Id == inspId && x.IsActive);
        }

        public List<TempRegistrationOwner> GetAll(long inspectorate_Id)
        {
            return DbSetView.Where(x => x.Inspectorate_Id == inspectorate_Id && x.IsActive).ToList();
        }

        /// <summary>
        /// A failure in either GetById or SaveChanges is wrapped in an ApplicationException, with
        /// the original exception kept as the inner exception.
        /// </summary>
        public void DiactivateAndCommit(long id)
        {
            try
            {
                {
                    GetById(id).IsActive = false;
                }
                _unitOfWork.SaveChanges();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Невозможно удалить запись. Вероятно, запись используется другими таблицами.", ex);
            }
        }

        /// <summary>
        /// Query used by the AbstractDAO base, applying the same inspectorate and IsActive filter
        /// as GetAll, with the inspectorate taken from param.inspectorate_Id.
        /// </summary>
        protected override IQueryable<TempRegistrationOwner> GetAllQueryMain(BaseQueryParam param)
        {
            return DbSetView
                .Where(x => x.Inspectorate_Id == param.inspectorate_Id && x.IsActive)
                ;
        }
    }
}
