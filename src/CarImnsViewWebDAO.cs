/*
 * Builds paged report queries over the fnReportCarImns and fnReportCarIMNS2 table functions as SQL
 * text, and runs each one twice through the unit of work. The first run wraps the query in
 * COUNT(*) to get the total, and the second runs it through the inherited GetPaging to fetch one
 * page. Date bounds are widened to whole days before use. The positional arguments passed to
 * ExecuteQuery must follow the {n} placeholders in order.
 */
using IS.DaldeNia.DAL.Common;
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using System.Linq;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarImnsViewWebDAO : CarImnsViewDAO
    {
        public CarImnsViewWebDAO(UnitOfWorkBase context)
            : base(context)
        { }

        public List<CarImnsView> GetReportFormat2005WithPaging(int page, long? inspectorate_Id, DateTime? beginDate, DateTime? endDate,
        bool? isPhysical, bool isPowerNotEmpty, bool isOnlyChangedPower, string cityDistrict, bool isOnlyRegistered, bool isAllOperation, int start, int limit, string sort, string search, out int count)
        {
            // The bounds go through StartOfDay and EndOfDay before they become parameters {1} and
            // {2}.
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();
            // The eight placeholders map in order to the eight arguments given to ExecuteQuery
            // below, and the function's last argument is left at DEFAULT.
            var q = "SELECT * FROM fnReportCarImns({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, DEFAULT)";
            if (!string.IsNullOrWhiteSpace(search))
            {
                // search must contain AND, because its first occurrence, matched
                // case-insensitively through ToUpper, is cut out so the rest can follow WHERE; for
                // example "AND Mark = 'X'" becomes " Mark = 'X'".
                search = search.Remove(search.ToUpper().IndexOf("AND"), 3);
                q += " WHERE " + search;
            }
            // The filtered set is embedded twice, so a row is kept only when no row of the same
            // set has OperationType_Id 14 for that Car_Id.
            if (isOnlyRegistered)
                q = "SELECT * FROM (" + q + ") t WHERE NOT EXISTS (SELECT 1 FROM (" + q + ") d WHERE d.OperationType_Id = 14 AND d.Car_Id = t.Car_Id)";
            // The count wraps the whole query before paging, so count is the total across all
            // pages.
            string countQuery = "SELECT COUNT(*) FROM (" + q + ") t";
            count = this._unitOfWork.ExecuteQuery<int>(countQuery,
                inspectorate_Id ?? 0, beginDate, endDate, isPhysical, isOnlyChangedPower, isPowerNotEmpty, cityDistrict ?? string.Empty, isAllOperation).First();

            string query = GetPaging(q, page, limit, sort);
            List<CarImnsView> result = this._unitOfWork.ExecuteQuery<CarImnsView>(query,
                inspectorate_Id ?? 0, beginDate, endDate, isPhysical, isOnlyChangedPower, isPowerNotEmpty, cityDistrict ?? string.Empty, isAllOperation).ToList();
            return result;
        }

        public List<CarImnsView2> GetReportCarImnsFormatGibdd(int page, long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, bool? isPhysical,
            bool isPowerNotEmpty, string cityDistrict, bool isOnlyRegistered, int start, int limit, string sort, string search, out int count)
        {
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // This follows the same flow as the first method with six parameters, and its
            // registered-only filter drops every Number that has a row with TypeOperation 62.
            var q = "SELECT * FROM fnReportCarIMNS2({0}, {1}, {2}, {3}, {4}, {5})";
            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.Remove(search.ToUpper().IndexOf("AND"), 3);
                q += " WHERE " + search;
            }
            if (isOnlyRegistered)
                q = "SELECT * FROM (" + q + ") t WHERE NOT EXISTS (SELECT 1 FROM (" + q + ") d WHERE d.TypeOperation = 62 AND d.Number = t.Number)";
            string countQuery = "SELECT COUNT(*) FROM (" + q + ") t";
            count = this._unitOfWork.ExecuteQuery<int>(countQuery,
                inspectorate_Id ?? 0, beginDate, endDate, isPhysical, isPowerNotEmpty, cityDistrict ?? string.Empty).First();

            string query = GetPaging(q, page, limit, sort);
            List<CarImnsView2> result = this._unitOfWork.ExecuteQuery<CarImnsView2>(query,
                inspectorate_Id ?? 0, beginDate, endDate, isPhysical, isPowerNotEmpty, cityDistrict ?? string.Empty).ToList();
            return result;
        }
    }
}
