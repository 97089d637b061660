/*
 * Reads transit issuance records from vwTransitIssuance: by person, by inspectorate with paging,
 * or by work number. It also builds the special document string for a given Psm. Deletion is
 * passed to TransitIssuanceDAO, and paged queries pair a COUNT(*) over the same query with a page
 * fetch that uses the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class TransitIssuanceViewDAO : AbstractRegisterDAO<TransitIssuanceView>
    {
        public TransitIssuanceViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterTransit; }
        }

        protected override string viewName
        {
            get { return "vwTransitIssuance"; }
        }

        protected override string orderBy
        {
            get { return "OperationDate"; }
        }

        public override void DeleteAndCommit(long id)
        {
            new TransitIssuanceDAO(_unitOfWork).DeleteAndCommit(id);
        }

        /// <summary>
        /// Unlike the temporary registration view, this filter has no IsCheckup condition, and rows
        /// are ordered by OperationDate.
        /// </summary>
        public List<TransitIssuanceView> GetByPersonNumber(long personNumber)
        {
            return _unitOfWork.ExecuteQuery<TransitIssuanceView>("SELECT * FROM " + viewName +
                                                                 " WHERE PersonNumber = {0} ORDER BY " + orderBy, personNumber)
                .ToList();
        }

        public List<TransitIssuanceView> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo,
            int start, int limit, string sort, out int count)
        {
            dateFrom = DateHelper.StartOfDay(dateFrom);
            dateTo = DateHelper.EndOfDay(dateTo);
            // dateTo fills {1} as the upper bound on OperationDate and dateFrom fills {2} as the
            // lower one. Null values leave the bounds open.
            string _query =
                "SELECT * FROM vwTransitIssuance WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR OperationDate<={1}) AND ({2} IS NULL OR OperationDate>={2})";
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + _query + ") t",
                                  Inspectorate_Id, dateTo, dateFrom).First();

            return
                _unitOfWork.ExecuteQuery<TransitIssuanceView>(
                    GetPagingWithIndex(_query, start, limit, sort),
                    Inspectorate_Id,
                    dateTo, dateFrom).ToList();
        }

        public List<TransitIssuanceView> GetTransitIssuanceWithPaging(long? Inspectorate_Id,
            int start, int limit, string sort, out int count)
        {
            // Paging here uses no ROW_NUMBER. The rows come back from ExecuteQuery and Skip and
            // Take pick the page, so start 20 and limit 10 return the 21st to 30th rows.
            string _query =
                "SELECT TOP(100000000) * FROM vwTransitIssuance WHERE ({0} IS NULL OR Inspectorate_Id={0}) ";
            if (!string.IsNullOrWhiteSpace(sort))
            {
                _query += CheckSort(sort);
            }
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + _query + ") t",
                                  Inspectorate_Id).First();

            return
                _unitOfWork.ExecuteQuery<TransitIssuanceView>(_query,
                    Inspectorate_Id).Skip(start).Take(limit).ToList();
        }

        /// <summary>
        /// Returns one matching row's document string, or string.Empty when none matches. An
        /// inspectorate that is not given falls back to Current.Inspectorate_Id, and only
        /// operations on or after deregDate are considered.
        /// </summary>
        public string GetByPsm(string psm, long? personNumber, DateTime? deregDate, long? inspectorate_Id = null)
        {
            // The number is left-padded with zeros to 4 characters and the code to 2. For example,
            // number 7, serie AB and code 5 give "0007 AB 05". A number longer than 4 digits is
            // kept whole, because the inner SUBSTRING caps LEN at 4 and the pad becomes empty.
            return
                _unitOfWork.ExecuteQuery<string>(@"SELECT TOP(1) SUBSTRING('0000', 1, 4 - LEN(SUBSTRING(CAST(tr.SpecialDocumentNumber AS VARCHAR), 1, 4))) + " +
                                                               "CAST(tr.SpecialDocumentNumber AS VARCHAR) + " +
                                                               "' ' + tr.SpecialDocumentSerie + ' ' + " +
                                                               "SUBSTRING('00', 1, 2 - LEN(SUBSTRING(CAST(tr.SpecialDocumentCode AS VARCHAR), 1, 2))) + " +
                                                               "CAST(tr.SpecialDocumentCode AS VARCHAR) " +
                                                               "FROM vwTransitIssuance tr (NOLOCK) " +
                                                               "WHERE tr.SpecialDocumentSerie IS NOT NULL AND tr.SpecialDocumentNumber IS NOT NULL " +
                                                               "AND tr.SpecialDocumentCode IS NOT NULL " +
                                                               "AND tr.Inspectorate_Id = {0} AND tr.PersonNumber = {1} AND tr.Psm = {2} " +
                                                               "AND tr.OperationDate >= {3}",
                                                               inspectorate_Id ?? Current.Inspectorate_Id, personNumber, psm,
                                                               deregDate).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Returns every row with that WorkNumber, in no set order.
        /// </summary>
        public List<TransitIssuanceView> GetByWorkNumber(string workNumber)
        {
            return
                _unitOfWork.ExecuteQuery<TransitIssuanceView>(
                    "SELECT * FROM " + viewName + " v WHERE v.WorkNumber = {0}", workNumber)
                    .ToList();
        }
    }
}
