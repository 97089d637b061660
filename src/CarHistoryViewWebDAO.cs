/*
 * Pages a car's history rows from the fnGetCarHistory table function, keyed by work number and
 * issue year: GetWithPaging builds the base query, counts every matching row, then wraps the same
 * query with GetPaging to fetch one sorted window.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Registration.Interface;
using IS.DaldeNia.Platform.Core.Data.Interface;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Interface;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarHistoryViewWebDAO : CarHistoryViewDAO
    {
        /// <summary>
        /// Конструктор класса CarHistoryViewWebDAO.
        /// </summary>
        /// <param name="context">Контекст для работы с базой данных.</param>
        public CarHistoryViewWebDAO(Platform.DAL.Common.UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// The search text is appended as raw SQL after WHERE 1=1, so it must begin with AND; the
        /// count and the page run the same filtered query.
        /// </summary>
        public List<CarHistoryView> GetWithPaging(string workNumber, int? issueYear, int start, int limit, string sort, string search, out int count)
        {
            var sql = @"SELECT * FROM fnGetCarHistory({0}, {1}) WHERE 1=1";

            if (!string.IsNullOrWhiteSpace(search))
                sql = sql + search;

            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + sql + ") t", workNumber, issueYear).First();

            var list = _unitOfWork.ExecuteQuery<CarHistoryView>(GetPaging(sql, start, limit, sort), workNumber, issueYear).ToList();

            return list;
        }

        /// <summary>
        /// Numbers rows by sort then Id and keeps rows start+1 to start+limit, e.g. start 20, limit
        /// 10 gives rows 21 to 30; the {0} and {1} inside s come through as literal placeholders
        /// for ExecuteQuery.
        /// </summary>
        public static string GetPaging(string s, int start, int limit, string sort)
        {
            sort = CheckSort(sort);
            return string.Format(@"select * from (select row_number() over(order by " + sort + 
                ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort, s, start + 1, start + limit, sort);
        }
    }
}
