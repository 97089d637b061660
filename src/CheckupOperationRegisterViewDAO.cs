/*
 * Reads checkup operation rows from the vwCheckupOperationRegister view for a register screen, and
 * deletes an operation by handing it to the DAO that matches its kind. Get and
 * GetAllSpecialDocumentByPersonNumber widen the dates to whole days, write a select log entry when
 * registerName is set, and then run a parameterized query ordered by OperationDate. GetWithPaging
 * builds a filter query, counts its rows, and then wraps it with GetPaging to return one window of
 * rows. Every DAO created here shares the same unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CheckupOperationRegisterViewDAO : AbstractRegisterDAO<CheckupOperationView>
    {
        public CheckupOperationRegisterViewDAO(UnitOfWorkBase context)
            : base(context) { }

        protected override string registerName
        {
            get { return Platform.Core.Data.Consts.LogReportConsts.RegisterCheckup; }
        }

        protected override string viewName
        {
            get { return "vwCheckupOperationRegister"; }
        }

        protected override string orderBy
        {
            get { return "OperationDate"; }
        }

        /// <summary>
        /// The two flags choose the target. With temp registration only, the temp-registration
        /// checkup is deleted. With other inspectorate only, the temp registration is deleted too,
        /// by TempRegistration_Id, which must have a value or .Value throws. When both flags are
        /// true or both are false, the registered-car DAO is used.
        /// </summary>
        public void DeleteAndCommitByType(CheckupOperationView entity)
        {
            if (entity.IsTempRegistration && !entity.IsCheckupForOtherInsp)
            {
                var checkupTempRegistrationDAO = new CheckupTempRegistrationCarOperationDAO(_unitOfWork);
                checkupTempRegistrationDAO.DeleteAndCommit(entity.Id);
            }
            else if (!entity.IsTempRegistration && entity.IsCheckupForOtherInsp)
            {
                var checkupTempRegistrationDAO = new CheckupTempRegistrationCarOperationDAO(_unitOfWork);
                checkupTempRegistrationDAO.DeleteAndCommit(entity.Id);

                var tempRegistrationDAO = new TempRegistrationOperationDAO(_unitOfWork);
                tempRegistrationDAO.DeleteAndCommit(entity.TempRegistration_Id.Value);
            }
            else
            {
                var checkupRegisteredCarDAO = new CheckupRegisteredCarOperationDAO(_unitOfWork);
                checkupRegisteredCarDAO.DeleteAndCommit(entity.Id);
            }
        }

        public List<CheckupOperationView> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate, bool isAllCheckup)
        {
            // StartOfDay and EndOfDay widen the range to whole days, so BETWEEN includes every
            // time on the end date.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();


            if (!String.IsNullOrEmpty(registerName))
            {
                // A null inspectorate or Code 0 means all inspectorates. The log shows "Все", and
                // the query gets null, so ISNULL({0}, Inspectorate_Id) matches every row.
                string inspType = inspectorate == null || inspectorate.Code == 0 ? "Все" : inspectorate.Id.ToString();
                LogSelectDAO.WriteLog(registerName, String.Format("Инспекция: {0}, c {1:dd.MM.yyyy} по {2:dd.MM.yyyy}", inspType, startDate, endDate));
            }

            // When isAllCheckup is false, only rows that have both a checkup series and a number
            // are returned.
            string allCheckupSql = isAllCheckup ? " " : " AND CheckupSerie IS NOT NULL AND CheckupNumber IS NOT NULL ";

            return _unitOfWork.ExecuteQuery<CheckupOperationView>(
                  "SELECT * FROM " + viewName + " WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({1}, OperationDate) AND ISNULL({2}, OperationDate) " + allCheckupSql + "ORDER BY " + orderBy,
                    new object[] { (inspectorate == null || inspectorate.Code == 0) ? null : (long?)inspectorate.Id, startDate, endDate })
                .ToList();
        }

        /// <summary>
        /// Numbers the rows by sort and then Id, so equal sort values still get a fixed order, and
        /// keeps rows start+1 to start+limit. For example, start 20 and limit 10 return rows 21 to
        /// 30. The sort text passes through CheckSort before it is placed in the SQL.
        /// </summary>
        public static string GetPaging(string s, int start, int limit, string sort)
        {
            sort = CheckSort(sort);
            return string.Format("select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort, s, start + 1, start + limit, sort);
        }

        public List<CheckupOperationView> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, bool? isAllCheckup, out int count)
        {
            dateFrom = dateFrom.StartOfDay();
            dateTo = dateTo.EndOfDay();
            // Placeholder {1} is the upper bound dateTo and {2} is the lower bound dateFrom, which
            // matches the argument order passed below. A null bound or a null inspectorate drops
            // that condition.
            string query = "SELECT * FROM vwCheckupOperationRegister WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR OperationDate<={1}) AND ({2} IS NULL OR OperationDate>={2}) ";
            if (!string.IsNullOrWhiteSpace(search))
            {
                // search is appended as SQL text directly after the last condition, so it has to
                // start with its own AND or OR.
                query += search;
            }
            // Null and false both apply the series-and-number filter. Only true returns every
            // checkup.
            if (isAllCheckup == null || isAllCheckup != true)
                query += " AND CheckupSerie IS NOT NULL AND CheckupNumber IS NOT NULL ";


            // The count runs over the unpaged query, so count is the total number of matches, not
            // the page size.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", Inspectorate_Id, dateTo, dateFrom).First();
            return _unitOfWork.ExecuteQuery<CheckupOperationView>(
                GetPaging(query, start, limit, sort),
                    new object[] { Inspectorate_Id, dateTo, dateFrom }).ToList();
        }

        /// <summary>
        /// Returns only operations that carry a special document series and number for the given
        /// person number, within the whole-day date range.
        /// </summary>
        public List<CheckupOperationView> GetAllSpecialDocumentByPersonNumber(Inspectorate inspectorate, long personNumber, DateTime? startDate,
                                                                   DateTime? endDate)
        {
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            if (!String.IsNullOrEmpty(registerName))
            {
                string inspType = inspectorate == null || inspectorate.Code == 0 ? "Все" : inspectorate.Id.ToString();
                LogSelectDAO.WriteLog(registerName, String.Format("Инспекция: {0}, c {1:dd.MM.yyyy} по {2:dd.MM.yyyy}", inspType, startDate, endDate));
            }

            return
                _unitOfWork.ExecuteQuery<CheckupOperationView>(
                    "SELECT * FROM " + viewName + " WHERE SpecialDocumentSerie IS NOT NULL AND specialDocumentNumber IS NOT NULL AND OperationDate BETWEEN ISNULL({1}, OperationDate) AND ISNULL({2}, OperationDate) AND PersonNumber = {3} ORDER BY " + orderBy,
                        new object[] { (inspectorate == null || inspectorate.Code == 0) ? null : (long?)inspectorate.Id, startDate, endDate, personNumber
                        }).ToList();
        }
    }
}
