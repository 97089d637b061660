/*
 * Reads the mortgage register from vwMortgageOperation page by page and hands deletion to
 * MortgageOperationDAO. GetWithPaging counts the filtered rows with COUNT(*) and then fetches one
 * window of that same query through GetPaging, so the total and the page always agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class MortgageOperationViewDAO : AbstractRegisterDAO<MortgageOperationView>
    {
        public MortgageOperationViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterMortgage; }
        }

        protected override string viewName
        {
            get { return "vwMortgageOperation"; }
        }

        protected override string orderBy
        {
            get { return "OperationDate"; }
        }


        public override void DeleteAndCommit(long id)
        {
            // The view row's id is passed unchanged as a mortgage operation id. The delete and the
            // commit both happen in that DAO on this unit of work.
            new MortgageOperationDAO(_unitOfWork).DeleteAndCommit(id);
        }

        public static string GetPaging(string s, int start, int limit, string sort)
        {
            sort = CheckSort(sort);
            // With start 0 and limit 25, the between clause keeps rows 1 to 25. Id follows the
            // sort column so that rows with equal sort values do not move between pages.
            return String.Format(@"select * from (select row_number() over(order by " + sort + @", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort,
                s,
                start + 1,
                start + limit,
                sort
                );
        }

        public List<MortgageOperationView> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, out int count)
        {
            dateFrom = DateHelper.StartOfDay(dateFrom);
            dateTo = DateHelper.EndOfDay(dateTo);

            const string query = "SELECT * FROM vwMortgageOperation WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR OperationDate<={1}) AND ({2} IS NULL OR OperationDate>={2})";
            // The arguments fill {0}, {1} and {2} in order: {1} takes dateTo as the upper bound
            // and {2} takes dateFrom as the lower bound. A null argument disables its condition.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", Inspectorate_Id, dateTo, dateFrom).First();
            return _unitOfWork.ExecuteQuery<MortgageOperationView>(GetPaging(query, start, limit, sort), Inspectorate_Id, dateTo, dateFrom).ToList();
        }

    }
}
