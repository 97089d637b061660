/*
 * Adds web-oriented paging on top of TempRegistrationViewDAO. It reports totals through
 * ITotalCounter and marks user-selected rows with an IsChecked column. Calls made through
 * IAbstractWebRegisterDAO and IAbstractRegisterDAO are routed by explicit implementations to the
 * base class overloads and to the inherited Get. The person query first collects every matching Id
 * and only then fetches one page, so the caller gets both the full id list and the current page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class TempRegistrationViewWebDAO : TempRegistrationViewDAO, IAbstractWebRegisterDAO<TempRegistrationView>
    {
        public TempRegistrationViewWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }
        
        public List<TempRegistrationView> GetByPersonNumber(long personNumber, bool IsArchive, DateTime nowDateTime, int start,
            int limit, string sort, string search, List<long> listSelectedIds, ref List<long> listIds, out ITotalCounter count)
        {
            try
            {
                string selectedBit = "CAST(0 AS BIT) AS IsChecked, ";
                // With a non-empty selection, IsChecked is 1 for rows whose Id is in the list. A
                // null or empty list gives 0 for every row.
                if (listSelectedIds != null && listSelectedIds.Count != 0)
                    selectedBit = "CAST(CASE WHEN Id IN(" + string.Join(",", listSelectedIds) + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked, ";

                nowDateTime = DateHelper.EndOfDay(nowDateTime);
                string archiveFilter = IsArchive
                    ? "AND DeregistrationDate < {1}"
                    : "AND (DeregistrationDate >= {1} OR DeregistrationDate IS NULL)";

                string _query = "SELECT " + selectedBit + "* FROM " + viewName + " WHERE PersonNumber = {0} " + 
                    archiveFilter + " AND IsCheckup = 0";

                // The outer SELECT with WHERE 1 = 1 lets the search fragment start with AND and
                // refer to the computed IsChecked column.
                _query = "SELECT * FROM (" + _query + ") t WHERE 1 = 1 " + (!string.IsNullOrWhiteSpace(search) ? search : string.Empty);
                
                // listIds receives all matching Ids before paging. The count is taken from its
                // length.
                listIds = _unitOfWork.ExecuteQuery<long>("SELECT Id FROM (" + _query + ") t",
                                          personNumber, nowDateTime).ToList();

                count = new TotalCounterBase { Count = listIds.Count };

                // With no matching rows, the page query is skipped and an empty list is returned.
                return count.Count != null && count.Count.Value > default(int)
                    ? _unitOfWork.ExecuteQuery<TempRegistrationView>(GetPagingWithIndex(_query, start, limit, sort),
                        personNumber, nowDateTime).ToList()
                    : new List<TempRegistrationView>();
            }
            catch (Exception ex)
            {
                throw new Exception(errorMassage, ex);
            }
        }

        public List<TempRegistrationView> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort,
            string search, out ITotalCounter count)
        {
            dateFrom = DateHelper.StartOfDay(dateFrom);
            dateTo = DateHelper.EndOfDay(dateTo);
            // The inspectorate is loaded to read its Code. An Id that is missing, or one whose
            // Code is 0, gives a null filter, which matches any inspectorate.
            var inspectorate = Inspectorate_Id.HasValue ? new InspectorateDAO(_unitOfWork).GetById(Inspectorate_Id.Value) : null;
            var inspectorateFilter = inspectorate == null || inspectorate.Code == 0 ? null as long? : inspectorate.Id;

            const string queryAppend = " AND IsCheckup=0 ";
            // search sits between the date filter and the IsCheckup filter, so it must start with
            // AND. A null search adds nothing, because string concatenation treats null as empty.
            string _query =
                    "SELECT * FROM " + viewName + " WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id)"
                    + " AND OperationDate BETWEEN ISNULL({1}, OperationDate) AND ISNULL({2}, OperationDate) "
                    + search 
                    + queryAppend;

            // The count and the page query pass inspectorateFilter, dateFrom and dateTo in the
            // same order as placeholders {0}, {1} and {2}.
            count = new TotalCounterBase
            {
                Count =
                    _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + _query + ") t",
                                                  inspectorateFilter, dateFrom, dateTo).First()
            };

            return
                _unitOfWork.ExecuteQuery<TempRegistrationView>(
                    GetPaging(_query, start, limit, sort),
                    inspectorateFilter, dateFrom, dateTo).ToList();
        }

        /// <summary>
        /// These explicit interface members return an int count and use the base class paging, not
        /// the ITotalCounter overload above.
        /// </summary>
        List<TempRegistrationView> IAbstractWebRegisterDAO<TempRegistrationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort,
                                              string search, out int count, List<long> selectedItemsId)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, selectedItemsId);
        }

        List<TempRegistrationView> IAbstractWebRegisterDAO<TempRegistrationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort,
                                              string search, out int count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        List<TempRegistrationView> IAbstractRegisterDAO<TempRegistrationView>.Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate)
        {
            return Get(inspectorate, startDate, endDate);
        }
    }
}
