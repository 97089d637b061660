/*
 * Reads insurance companies through the unit of work, always loading each company's Inspectorate
 * with it. Most lookups return only active records (IsActive true), scoped to one inspectorate by
 * its id, or by its region code plus inspectorate code. GetForMpgu instead returns one active
 * company per distinct name across all inspectorates. Companies are removed by clearing IsActive
 * and saving, not by deleting the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Registration
{
    public class InsuranceCompanyDAO : AbstractDAO<InsuranceCompany>
    {
        public InsuranceCompanyDAO(UnitOfWorkBase context) : base(context)
        {

        }

        protected override IQueryable<InsuranceCompany> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.Inspectorate);
            }
        }

        protected override IQueryable<InsuranceCompany> GetAllQueryMain(BaseQueryParam param)
        {
            // Filters through the Inspectorate navigation's Id, while GetAll(long) below compares
            // the Inspectorate_Id foreign key directly.
            return DbSetView.Where(x => x.Inspectorate.Id == param.inspectorate_Id && x.IsActive);
        }

        public List<InsuranceCompany> GetAll(long inspectorate_Id)
        {
            return DbSetView.Where(x => x.Inspectorate_Id == inspectorate_Id && x.IsActive).ToList();
        }

        public List<InsuranceCompany> GetAll(int codeRegion, int codeInspectorate)
        {
            return DbSetView.Where(x => x.Inspectorate.RegionCode == codeRegion && x.Inspectorate.Code == codeInspectorate && x.IsActive).ToList();
        }

        public List<InsuranceCompany> GetForMpgu()
        {
            // Uses DbSet, not DbSetView, so Inspectorate is not loaded on these results.
            var list = DbSet.Where(x => x.IsActive).ToList();
            var distinctList = new List<InsuranceCompany>();

            foreach (var item in list)
            {
                // Keeps the first record seen for each Name, in load order; for example, active
                // rows A (inspectorate 1), A (inspectorate 2), B give A (inspectorate 1), B.
                if (!distinctList.Any(x => x.Name == item.Name))
                {
                    distinctList.Add(item);
                }
            }

            return distinctList;
        }

        public void DiactivateAndCommit(long id)
        {
            try
            {
                GetById(id).IsActive = false;
                _unitOfWork.SaveChanges();
            }
            catch (Exception e)
            {
                throw new ApplicationException("Невозможно удалить запись. Вероятно, запись используется другими таблицами.", e);
            }
        }

        public InsuranceCompany GetByName(string name, long inspectorate_Id)
        {
            // Returns null when no active company has this name in the inspectorate.
            return DbSetView.FirstOrDefault(x => x.Name == name && x.Inspectorate_Id == inspectorate_Id && x.IsActive);
        }
    }
}
