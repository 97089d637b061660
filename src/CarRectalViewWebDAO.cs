/*
 * Builds paged queries over fnReportCarRectal and adds an IsChecked bit column that marks rows
 * whose Id is in the caller's selection. A second method returns only the Id column of the unpaged
 * result under the same filters.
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
    public class CarRectalViewWebDAO : CarRectalViewDAO
    {
        public CarRectalViewWebDAO(UnitOfWorkBase context)
            : base(context)
        { }

        public List<CarRectalView> GetWithPaging(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, string personType,
            bool isPowerNotEmpty, bool isOnlyChangedPower, int IsNotAllValue, int start, int limit, string sort, string search, List<long> selectedItemsId)
        {
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // The call is parenthesized and aliased r so it can sit after FROM as a derived table.
            var q = "(SELECT * FROM fnReportCarRectal({0}, {1}, {2}, {3}, {4}, {5}, {6}) r)";

            var condition = string.Empty;
            // A null or empty selection sets IsChecked to 0 on every row, and ids 3 and 7 produce
            // IN (3,7).
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                var ids = string.Join(",", selectedItemsId);
                // search is appended after WHERE 1 = 1 without any stripping, so it must carry its
                // own leading AND.
                condition = "SELECT * FROM (SELECT CAST(CASE WHEN rep.Id IN (" + ids + ") THEN 1 ELSE 0 END as bit) as IsChecked, rep.* from " + q + " rep) crvw WHERE 1 = 1 " + search;
            }
            else
            {
                condition = "SELECT * FROM (select CAST(0 as bit) as IsChecked, rep.* from " + q + " rep ) crvw  WHERE 1 = 1 " + search;
            }

            // GetPaging receives start here, where the other report methods pass a page number.
            string query = GetPaging(condition, start, limit, sort);
            return this._unitOfWork.ExecuteQuery<CarRectalView>(query,
                inspectorate_Id ?? 0, beginDate, endDate, personType, isPowerNotEmpty, isOnlyChangedPower, IsNotAllValue).ToList();
        }

        public List<CarRectalView> GetListChecked(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, string personType, bool isPowerNotEmpty, bool isOnlyChangedPower,
            int IsNotAllValue)
        {
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();
            // inspectorate_Id goes in as given, without the ?? 0 used in GetWithPaging.
            return this._unitOfWork.ExecuteQuery<CarRectalView>("SELECT Id FROM fnReportCarRectal({0}, {1}, {2}, {3}, {4}, {5}, {6})",
                inspectorate_Id, beginDate, endDate, personType, isPowerNotEmpty, isOnlyChangedPower, IsNotAllValue).ToList();
        }
    }
}
