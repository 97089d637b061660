/*
 * Serves checkups made by other inspectorates to web grids, read from a temporary registration
 * view. GetOtherInspectorateCheckups selects one owner's checkups, split into current and archived
 * by deregistration date, and builds its filter in SQL. It returns every matching Id to the caller
 * and then queries only the requested page. GetWithPaging loads an inspectorate's period and
 * filters, counts, sorts and pages it in memory, while the explicit interface members forward to
 * the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Класс, содержащий методы для работы с БД Журнала осмотров
    /// </summary>
    public class CheckupOtherInspectorateViewWebDAO : CheckupOtherInspectorateViewDAO, IAbstractWebRegisterDAO<TempRegistrationView>
    {
        /// <summary>Создает экземпляр класса</summary>
        /// <param name="context"></param>
        public CheckupOtherInspectorateViewWebDAO(UnitOfWorkBase context) : base(context)
        { }

        /// <summary>
        /// listIds is replaced rather than appended to, and receives the Ids of every matching row
        /// across all pages; count equals its length.
        /// </summary>
        public List<TempRegistrationView> GetOtherInspectorateCheckups(long personNumber, bool IsArchive, DateTime nowDateTime, int start, int limit, string sort, string search, List<long> listSelectedIds, ref List<long> listIds, out ITotalCounter count)
        {
            try
            {
                // By default every row is unchecked. The trailing comma and space let the column
                // list continue with *.
                var isCheckedStr = "CAST(0 AS BIT) AS IsChecked, ";
                if (listSelectedIds != null && listSelectedIds.Count != 0)
                {
                    // With a selection, IsChecked is computed in SQL; for example, ids 3 and 8
                    // give CASE WHEN Id IN(3,8) THEN 1 ELSE 0.
                    isCheckedStr = "CAST(CASE WHEN Id IN(" + String.Join(",", listSelectedIds) + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked, ";
                }
                // {1} is nowDateTime after EndOfDay. Archive keeps rows deregistered before it;
                // otherwise the query keeps rows deregistered at or after it, or not deregistered
                // at all.
                var archiveFilter = IsArchive ? "AND DeregistrationDate < {1}" : "AND (DeregistrationDate >= {1} OR DeregistrationDate IS NULL)";

                // {0} binds personNumber, and only rows with IsCheckup = 1 are taken.
                var query = "SELECT " + isCheckedStr + "* FROM " + viewName + " WHERE PersonNumber = {0} " + archiveFilter + " AND IsCheckup = 1";
                // Wrapping the query in a subquery lets the search fragment after WHERE 1 = 1
                // filter on the computed IsChecked alias. The same query text then serves both the
                // Id list and the page.
                query = "SELECT * FROM (" + query + ") t WHERE 1 = 1 " + (!String.IsNullOrWhiteSpace(search) ? search : String.Empty);

                // The date is normalised before both queries so that they share the same bound.
                nowDateTime = nowDateTime.EndOfDay();
                // All matching Ids are read before paging, which gives the caller the full set and
                // the total at once.
                listIds = this._unitOfWork.ExecuteQuery<long>($@"SELECT Id FROM ({query}) t", new object[] { personNumber, nowDateTime }).ToList();

                count = new TotalCounterBase() { Count = listIds.Count };
                // When nothing matches, the page query is skipped and an empty list is returned.
                // Otherwise GetPagingWithIndex wraps the same query for start, limit and sort,
                // with the same parameters.
                return count.Count > 0 ? this._unitOfWork.ExecuteQuery<TempRegistrationView>(GetPagingWithIndex(query, start, limit, sort), new object[] { personNumber, nowDateTime }).ToList() : new List<TempRegistrationView>();
            }
            catch (Exception error)
            {
                // Any failure is rethrown as a new Exception with the errorMassage text, and the
                // original is kept as the inner exception.
                throw new Exception(errorMassage, error);
            }
        }

        /// <summary>
        /// Получение данных. Данные фильтруются за период на уровне БД. На сервере осуществляется постраничное отображение.
        /// </summary>
        /// <param name="Inspectorate_Id">Id инспекции.</param>
        /// <param name="dateFrom">Дата начала периода.</param>
        /// <param name="dateTo">Дата окончания периода.</param>
        /// <param name="start">Номер первой записи для отображения на странице.</param>
        /// <param name="limit">Количество записей на странице в гриде.</param>
        /// <param name="sortString">Строка сортировки для отображения на странице.</param>
        /// <param name="searchBy">Строка поиска для фильтра.</param>
        /// <param name="searchByType">Маска поиска для фильтра.</param>
        /// <param name="count">Количество объектов на странице.</param>
        /// <returns>Список объектов на странице.</returns>
        public List<TempRegistrationView> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sortString, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, out int count)
        {
            // A null Inspectorate_Id or date bound removes that condition through the ISNULL tests
            // in the query.
            dateFrom = dateFrom.StartOfDay();
            dateTo = dateTo.EndOfDay();
            var isCheckupStr = "AND IsCheckup=1";
            // Only IsCheckup rows of the period are read in SQL. searchBy and searchByType are
            // applied afterwards to the whole list in memory.
            var rows = this._unitOfWork.ExecuteQuery<TempRegistrationView>($@"SELECT * FROM {viewName} WHERE Inspectorate_Id = ISNULL({{0}}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({{1}}, OperationDate) AND ISNULL({{2}}, OperationDate) {isCheckupStr}ORDER BY {orderBy}", new object[] { Inspectorate_Id, dateFrom, dateTo }).ToList().
                WhereDynamic(searchBy, searchByType).ToList();
            // count is taken after filtering but before paging, so it is the total number of
            // matches. For example, 57 rows with start 50 and limit 10 give count 57 and return 7
            // rows.
            count = rows.Count;
            // OrderDynamic gets orderBy as its default sort. Sorting after counting is fine
            // because it does not change the number of rows.
            return rows.
                OrderDynamic(sortString, orderBy).ToList().
                Skip(start).ToList().
                Take(limit).ToList();
        }

        /// <summary>
        /// Получение данных. Данные фильтруются за период на уровне БД. На сервере осуществляется постраничное отображение.
        /// </summary>
        /// <param name="Inspectorate_Id">Id инспекции.</param>
        /// <param name="dateFrom">Дата начала периода.</param>
        /// <param name="dateTo">Дата окончания периода.</param>
        /// <param name="start">Номер первой записи для отображения на странице.</param>
        /// <param name="limit">Количество записей на странице в гриде.</param>
        /// <param name="sort">Строка сортировки для отображения на странице.</param>
        /// <param name="search">Строка поиска на странице.</param>
        /// <param name="count">Количество объектов на странице.</param>
        /// <returns>Список объектов на странице.</returns>
        List<TempRegistrationView> IAbstractWebRegisterDAO<TempRegistrationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            // Forwards to the base class overload, so the IsCheckup filter and in-memory search
            // above do not apply.
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, selectedItemsId);
        }

        /// <summary>
        /// Получение данных. Данные фильтруются за период на уровне БД. На сервере осуществляется постраничное отображение.
        /// </summary>
        /// <param name="Inspectorate_Id">Id инспекции.</param>
        /// <param name="dateFrom">Дата начала периода.</param>
        /// <param name="dateTo">Дата окончания периода.</param>
        /// <param name="start">Номер первой записи для отображения на странице.</param>
        /// <param name="limit">Количество записей на странице в гриде.</param>
        /// <param name="sort">Строка сортировки для отображения на странице.</param>
        /// <param name="search">Строка поиска на странице.</param>
        /// <param name="count">Количество объектов на странице.</param>
        /// <returns>Список объектов на странице.</returns>
        List<TempRegistrationView> IAbstractWebRegisterDAO<TempRegistrationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            // Forwards to the base, with the total returned as an ITotalCounter.
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        /// <summary>
        /// Получение данных. Данные фильтруются за период на уровне БД. На сервере осуществляется постраничное отображение.
        /// </summary>
        /// <param name="Inspectorate_Id">Id инспекции.</param>
        /// <param name="dateFrom">Дата начала периода.</param>
        /// <param name="dateTo">Дата окончания периода.</param>
        /// <param name="start">Номер первой записи для отображения на странице.</param>
        /// <param name="limit">Количество записей на странице в гриде.</param>
        /// <param name="sort">Строка сортировки для отображения на странице.</param>
        /// <param name="search">Строка поиска на странице.</param>
        /// <param name="count">Количество объектов на странице.</param>
        /// <returns>Список объектов на странице.</returns>
        List<TempRegistrationView> IAbstractWebRegisterDAO<TempRegistrationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            // Forwards to the base overload that returns the total as an int.
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
