using System;
using System.Text.RegularExpressions;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Base of every DAO: the unit of work it reads and writes through.
    /// </summary>
    public abstract class AbstractDAO
    {
        protected UnitOfWorkBase _unitOfWork;

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Wraps a query so that it returns limit rows from the 0-based row start, in the order
        /// sort (an ORDER BY list) with Id breaking ties. The {n} of the query stay for binding.
        /// </summary>
        protected string GetPaging(string query, int start, int limit, string sort)
        {
            sort = CheckSort(sort);
            return String.Format("select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort,
                query, start + 1, start + limit);
        }

        /// <summary>
        /// The sort that the grid sends ("Column ASC, Other DESC", with or without ORDER BY) as it is; any other
        /// text would run as SQL, so it is refused.
        /// </summary>
        protected static string CheckSort(string sort)
        {
            if (!String.IsNullOrEmpty(sort) && !Regex.IsMatch(sort, @"^\s*(ORDER\s+BY\s+)?[\w.\[\]]+(\s+(ASC|DESC))?(\s*,\s*[\w.\[\]]+(\s+(ASC|DESC))?)*\s*$", RegexOptions.IgnoreCase))
                throw new ArgumentException("Недопустимая сортировка: " + sort, "sort");
            return sort;
        }

        /// <summary>
        /// GetPaging; the position of each row in the ordered list comes back as _pagenumber.
        /// </summary>
        protected string GetPagingWithIndex(string query, int start, int limit, string sort)
        {
            return GetPaging(query, start, limit, sort);
        }

        /// <summary>
        /// Number of rows before a 1-based page.
        /// </summary>
        protected int GetOffset(int page, int limit)
        {
            return (page - 1) * limit;
        }
    }
}
