/*
 * Data access for mortgage companies: active companies are looked up by inspectorate id or by
 * region and inspectorate codes, or by exact name. Deletion is soft: DeactivateAndCommit clears
 * IsActive and saves at once. The base paged query filters by inspectorate only, so it includes
 * inactive companies.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;



namespace IS.DaldeNia.DAL.Registration
{
    public class MortgageCompanyDAO : AbstractDAO<MortgageCompany>
    {
        public MortgageCompanyDAO(UnitOfWorkBase context) : base(context) { }



        public List<MortgageCompany> GetAll(long inspectorate_Id)
        {
            return DbSetView.Where(x => x.Inspectorate_Id == inspectorate_Id && x.IsActive == true).ToList();
        }

        public MortgageCompany GetByName(string name)
        {
            // Exact name match; returns the first company found, active or not, or null.
            return DbSetView.Where(x => x.Name == name).FirstOrDefault();
        }

        public List<MortgageCompany> GetAll(int codeRegion, int codeInspectorate)
        {
            return DbSetView.Where(x => x.Inspectorate.RegionCode == codeRegion && x.Inspectorate.Code == codeInspectorate && x.IsActive == true).ToList();
        }

        public void DeactivateAndCommit(long id)
        {
            try
            {
                // Any failure, including an unknown id if GetById throws, is rethrown as
                // ApplicationException with the original inside.
                GetById(id).IsActive = false;
                _unitOfWork.SaveChanges();
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Невозможно удалить запись. Вероятно, запись используется другими таблицами.", exc);
            }
        }

        /// <summary>
        /// Unlike the GetAll overloads, this does not test IsActive.
        /// </summary>
        protected override IQueryable<MortgageCompany> GetAllQueryMain(BaseQueryParam param)
        {
            return DbSetView.Where(x => x.Inspectorate.Id == param.inspectorate_Id);
        }
    }
}
