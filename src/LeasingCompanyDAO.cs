/*
 * Reads and soft-deletes leasing companies, with DbSetView eager-loading each company's
 * inspectorate so that filters and callers can use it. The list queries keep only active
 * companies, scoped either by inspectorate id or by the inspectorate's region code and code.
 * Deleting a company sets IsActive to false instead of removing the row.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class LeasingCompanyDAO : AbstractDAO<LeasingCompany>
    {
        public LeasingCompanyDAO(UnitOfWorkBase context) : base(context) { }

        protected override IQueryable<LeasingCompany> DbSetView
        {
            get { return DbSet.Include(x => x.Inspectorate); }
        }

        /// <summary>
        /// Throws a plain Exception when the parameter carries no inspectorate id, so every caller
        /// of the parameterised query must set it.
        /// </summary>
        protected override IQueryable<LeasingCompany> GetAllQueryMain(BaseQueryParam param)
        {
            if (param.inspectorate_Id.HasValue)
                return DbSetView.Where(x => x.Inspectorate_Id == param.inspectorate_Id && x.IsActive);
            else
                throw new Exception("Инспектор не заполнен!");
        }

        public List<LeasingCompany> GetAll(long inspectorate_Id)
        {
            return DbSetView.Where(x => x.Inspectorate_Id == inspectorate_Id && x.IsActive).ToList();
        }

        public List<LeasingCompany> GetAll(int codeRegion, int codeInspectorate)
        {
            return DbSetView.Where(x => x.Inspectorate.RegionCode == codeRegion && x.Inspectorate.Code == codeInspectorate && x.IsActive).ToList();
        }

        /// <summary>
        /// count is taken from the filtered, searched and sorted query before Skip and Take, so it
        /// is the total across all pages rather than the size of this page.
        /// </summary>
        public List<LeasingCompany> GetAllWithPaging(long inspectorate_Id, int page, int limit, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, out int count)
        {
            var query = DbSetView.Where(x => x.Inspectorate_Id == inspectorate_Id && x.IsActive).WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy);
            count = query.Count();
            return query.Skip(GetOffset(page, limit)).Take(limit).ToList();
        }

        /// <summary>
        /// Any failure, from the lookup or the save, is rethrown as an ApplicationException that
        /// wraps the original exception.
        /// </summary>
        public void DiactivateAndCommit(long id)
        {
            try
            {
                GetById(id).IsActive = false;
                _unitOfWork.SaveChanges();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Невозможно удалить запись. Вероятно, запись используется другими таблицами.",
                                               ex);
            }
        }

        /// <summary>
        /// Unlike the list queries, this does not filter on IsActive, so it can return an inactive
        /// company; it returns null when no name matches.
        /// </summary>
        public LeasingCompany GetByName(string name)
        {
            return DbSetView.FirstOrDefault(x => x.Name == name);
        }
    }
}
