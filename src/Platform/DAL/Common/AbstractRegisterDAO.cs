using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Read-only register over a database view (viewName) with the columns Id, Inspectorate_Id and
    /// OperationDate. Every read by inspectorate and period is written to the log under registerName.
    /// </summary>
    public abstract class AbstractRegisterDAO<T> : AbstractDAO<T>, IAbstractRegisterDAO<T> where T : class
    {
        protected AbstractRegisterDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Name under which reads are logged; none are logged when it is empty.
        /// </summary>
        protected abstract string registerName { get; }

        protected abstract string viewName { get; }

        /// <summary>
        /// ORDER BY list of the register, also the sort of a page when none is given.
        /// </summary>
        protected abstract string orderBy { get; }

        private string PeriodQuery
        {
            get
            {
                return "SELECT * FROM " + viewName + " WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id)"
                    + " AND OperationDate BETWEEN ISNULL({1}, OperationDate) AND ISNULL({2}, OperationDate) ";
            }
        }

        /// <summary>
        /// Returns null when the view has no row with this id.
        /// </summary>
        public override T GetById(long id)
        {
            return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " WHERE Id = {0}", id).SingleOrDefault();
        }

        public override List<T> GetAll()
        {
            return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " ORDER BY " + orderBy).ToList();
        }

        /// <summary>
        /// Rows of the inspectorate (all inspectorates for null or code 0) whose OperationDate lies in
        /// the days from startDate to endDate; a null bound does not limit.
        /// </summary>
        public virtual List<T> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate)
        {
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();
            var inspectorate_Id = inspectorate == null || inspectorate.Code == 0 ? null : (long?)inspectorate.Id;
            WriteLog(inspectorate_Id, startDate, endDate);
            return _unitOfWork.ExecuteQuery<T>(PeriodQuery + "ORDER BY " + orderBy, inspectorate_Id, startDate, endDate).ToList();
        }

        /// <summary>
        /// A page of the rows of Get(inspectorate, dateFrom, dateTo) that match search, with IsChecked
        /// set on the rows whose Id is in selectedItemsId.
        /// </summary>
        public virtual List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            var isChecked = selectedItemsId != null && selectedItemsId.Count > 0
                ? "CAST(CASE WHEN Id IN (" + String.Join(",", selectedItemsId) + ") THEN 1 ELSE 0 END AS bit)"
                : "CAST(0 AS bit)";
            return GetPage("SELECT " + isChecked + " AS IsChecked, t.* FROM (" + PeriodQuery + search + ") t",
                Inspectorate_Id, dateFrom, dateTo, start, limit, sort, out count);
        }

        public virtual List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            int total;
            var page = GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out total);
            count = new TotalCounterBase { Count = total };
            return page;
        }

        public virtual List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            return GetPage(PeriodQuery + search, Inspectorate_Id, dateFrom, dateTo, start, limit, sort, out count);
        }

        private List<T> GetPage(string query, long? inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, out int count)
        {
            dateFrom = dateFrom.StartOfDay();
            dateTo = dateTo.EndOfDay();
            WriteLog(inspectorate_Id, dateFrom, dateTo);
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") c", inspectorate_Id, dateFrom, dateTo).First();
            return _unitOfWork.ExecuteQuery<T>(GetPaging(query, start, limit, String.IsNullOrWhiteSpace(sort) ? orderBy : sort),
                inspectorate_Id, dateFrom, dateTo).ToList();
        }

        private void WriteLog(long? inspectorate_Id, DateTime? startDate, DateTime? endDate)
        {
            if (!String.IsNullOrEmpty(registerName))
                LogSelectDAO.WriteLog(registerName, String.Format("Инспекция: {0}, c {1:dd.MM.yyyy} по {2:dd.MM.yyyy}",
                    inspectorate_Id.HasValue ? inspectorate_Id.ToString() : "Все", startDate, endDate));
        }
    }
}
