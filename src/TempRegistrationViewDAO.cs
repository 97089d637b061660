/*
 * Reads temporary registration records from the vwTempRegistration view through the shared unit of
 * work, filtered by person number, inspectorate, date window or checkup link. Most lists keep only
 * rows with IsCheckup = 0. Queries are SQL strings with {n} placeholders that ExecuteQuery fills
 * from its trailing arguments in order, so each placeholder must line up with its argument.
 * Deletion is passed to TempRegistrationOperationDAO on the same unit of work. A second class
 * lists the checkup car operations of one registration operation, with dynamic filtering and
 * sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class TempRegistrationViewDAO : AbstractRegisterDAO<TempRegistrationView>, ITempRegistrationViewDAO
    {
        public TempRegistrationViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Message text the web subclass puts in front of any exception it rethrows, keeping the
        /// original as the inner exception.
        /// </summary>
        protected string errorMassage
        {
            get { return "Ошибка получения данных по операции временной регистрации ТС:"; }
        }
        
        protected override string registerName
        {
            get { return LogReportConsts.RegisterTempRegistration; }
        }

        protected override string viewName
        {
            get { return "vwTempRegistration"; }
        }

        protected override string orderBy
        {
            get { return "StartDate"; }
        }

        #region ITempRegistrationViewDAO Members

        #region IAbstractDAO<TempRegistrationView> Members

        public override void DeleteAndCommit(long id)
        {
            // Deletion goes through the operation DAO, sharing this unit of work, and is committed
            // there.
            new TempRegistrationOperationDAO(_unitOfWork).DeleteAndCommit(id);
        }

        #endregion
        
        /// <summary>
        /// Active rows have a DeregistrationDate at or after nowDateTime, or none. Archive rows
        /// have one before it. search is appended verbatim after the fixed filters, so it must be a
        /// whole condition fragment such as one starting with AND. sort goes through CheckSort and,
        /// when empty, falls back to StartDate.
        /// </summary>
        public List<TempRegistrationView> GetByPersonNumber(long personNumber, bool IsArchive, DateTime nowDateTime, string search = null, string sort = null)
        {
            // nowDateTime is passed through DateHelper.EndOfDay before it is compared with
            // DeregistrationDate.
            nowDateTime = DateHelper.EndOfDay(nowDateTime);
            string queryAppend = " AND IsCheckup=0 ";

            if (!IsArchive)
            {
                return _unitOfWork.ExecuteQuery<TempRegistrationView>("SELECT * FROM " + viewName + " WHERE PersonNumber = {0} " +
                  "AND (DeregistrationDate >= {1} OR DeregistrationDate IS NULL) " +
                  queryAppend + " " + (!string.IsNullOrEmpty(search) ? search : string.Empty) +
                  " ORDER BY " + (!string.IsNullOrEmpty(sort) ? CheckSort(sort) : orderBy), personNumber, nowDateTime)
                  .ToList();
            }
            else
            {
                // NULL DeregistrationDate never satisfies the < comparison, so rows that are still
                // registered never appear in the archive list.
                return _unitOfWork.ExecuteQuery<TempRegistrationView>("SELECT * FROM " + viewName + " WHERE PersonNumber = {0} " +
                  "AND DeregistrationDate < {1} " +
                  queryAppend + " " + (!string.IsNullOrEmpty(search) ? search : string.Empty) +
                  " ORDER BY " + (!string.IsNullOrEmpty(sort) ? CheckSort(sort) : orderBy), personNumber, nowDateTime)
                  .ToList();
            }
        }

        /// <summary>
        /// Lists every non-checkup row for the person, with no archive split, ordered by StartDate.
        /// The false argument fills the IsCheckup placeholder.
        /// </summary>
        public List<TempRegistrationView> GetByPersonNumber(long personNumber)
        {
            return _unitOfWork.ExecuteQuery<TempRegistrationView>("SELECT * FROM " + viewName +
                              " WHERE PersonNumber = {0} AND IsCheckup = {1} ORDER BY " + orderBy, personNumber, false)
                              .ToList();
        }

        public virtual List<TempRegistrationView> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate)
        {
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);

            // A log entry is written before the query. When the inspectorate is null or has Code
            // 0, a fixed label is logged instead of an Id.
            if (!string.IsNullOrEmpty(registerName))
                LogSelectDAO.WriteLog(registerName,
                                      string.Format("Инспекция: {0}, c {1:dd.MM.yyyy} по {2:dd.MM.yyyy}",
                                                    inspectorate == null || inspectorate.Code == 0 ? "Все" : inspectorate.Id.ToString(),
                                                    startDate, endDate));

            const string queryAppend = "AND IsCheckup=0";
            // A null parameter makes ISNULL fall back to the column itself, so the filter matches
            // every row whose column is not NULL. Inspectorate null or with Code 0 therefore means
            // any inspectorate, and a null date leaves that bound open.
            return
                _unitOfWork.ExecuteQuery<TempRegistrationView>(
                    "SELECT * FROM " + viewName + " WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id)"
                    + " AND OperationDate BETWEEN ISNULL({1}, OperationDate) AND ISNULL({2}, OperationDate) "
                    + queryAppend + "ORDER BY " + orderBy,
                    inspectorate == null || inspectorate.Code == 0 ? null as long? : inspectorate.Id, startDate, endDate).ToList();
        }

        /// <summary>
        /// Wraps query s in a ROW_NUMBER window over sort with Id as a tie-breaker, and returns the
        /// 1-based rows start+1 to start+limit. For example, start 20 and limit 10 keep rows 21 to
        /// 30. s is inserted as a format argument, so its own {0}..{2} placeholders are not
        /// consumed and stay for ExecuteQuery.
        /// </summary>
        public static string GetPaging(string s, int start, int limit, string sort)
        {
            sort = CheckSort(sort);
            return string.Format(
                @"select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q " +
                "where _pagenumber between {1} and {2} order by " + sort,
                s, start + 1, start + limit, sort);
        }
        public List<TempRegistrationView> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo,
            int start, int limit, string sort, out int count)
        {
            dateFrom = DateHelper.StartOfDay(dateFrom);
            dateTo = DateHelper.EndOfDay(dateTo);
            // Both dates filter StartDate. dateTo fills {1} as the upper bound and dateFrom fills
            // {2} as the lower one. A null value in either place disables that bound.
            string _query =
                "SELECT * FROM vwTempRegistration WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR StartDate<={1}) AND ({2} IS NULL OR StartDate>={2})";
            // The count runs the same filtered query with the same arguments, so the total matches
            // the rows that are paged.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + _query + ") t",
                                  Inspectorate_Id, dateTo, dateFrom).First();

            return
                _unitOfWork.ExecuteQuery<TempRegistrationView>(
                    GetPaging(_query, start, limit, sort), Inspectorate_Id, dateTo, dateFrom).ToList();
        }

        public TempRegistrationView GetByCheckupTempRegistrationId(long? id)
        {
            // A null id returns null without a query. First throws when no row has that checkup
            // id.
            if (!id.HasValue) return null;
            return
                _unitOfWork.ExecuteQuery<TempRegistrationView>(GetQueryGetByCheckupTempRegistrationId(id.Value)).First();
        }

        protected string GetQueryGetByCheckupTempRegistrationId(long id)
        {
            // The id is built into the query text by the unit of work, so the result is run with
            // no further arguments.
            return _unitOfWork.BuildQueryString(
                "SELECT * FROM " + viewName + " WHERE CheckupTempRegistration_Id = {0}",
                id);
        }

        #endregion
    }

    public class CheckupTempRegistrationCarOperationWebDAO : CheckupTempRegistrationCarOperationDAO
    {
        public CheckupTempRegistrationCarOperationWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected string orderBy
        {
            get { return "Id"; }
        }
        
        /// <summary>
        /// Rows for the operation come from a plain CheckupTempRegistrationCarOperationDAO on the
        /// same unit of work. WhereDynamic then applies searchBy and searchByType, and OrderDynamic
        /// applies sortString and defaultSortBy.
        /// </summary>
        public List<CheckupTempRegistrationCarOperation> GetByTempRegistrationOperationId(long TempRegistrationOperation_Id, string sortString, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            return new CheckupTempRegistrationCarOperationDAO(_unitOfWork).Get(TempRegistrationOperation_Id).WhereDynamic(searchBy, searchByType).OrderDynamic(sortString, defaultSortBy).ToList();
        }
    }
}
