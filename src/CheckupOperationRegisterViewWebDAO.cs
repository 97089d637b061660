/*
 * Reads the checkup register from a database view for a web grid. The view is filtered in SQL by
 * inspectorate, period and two optional flags, and the total is taken with a separate SQL count
 * query. The page itself is built in memory: every row of the period is loaded, marked as selected
 * or not, filtered by the search dictionaries, sorted, and cut with Skip and Take. The three
 * explicit interface members do none of this and forward to the inherited base overloads.
 * viewName, orderBy and _unitOfWork come from the base class, and the same positional parameter
 * array is used by every query.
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
    public class CheckupOperationRegisterViewWebDAO : CheckupOperationRegisterViewDAO, IAbstractWebRegisterDAO<CheckupOperationView>
    {
        /// <summary>Создает экземпляр класса</summary>
        /// <param name="context"></param>
        public CheckupOperationRegisterViewWebDAO(UnitOfWorkBase context) : base(context) { }

        /// <summary>
        /// Получение осмотров. Данные фильтруются за период на уровне БД. На сервере осуществляется постраничное отображение.
        /// </summary>
        /// <param name="inspectorate">Инспекция.</param>
        /// <param name="startDate">Дата начала периода.</param>
        /// <param name="endDate">Дата окончания периода.</param>
        /// <param name="isAllCheckup">Все осмотры / Только последние</param>
        /// <param name="isForAttachToEpgu">Для прикрепления к ЕПГУ</param>
        /// <param name="count">Количество объектов на странице.</param>
        /// <param name="search">Строка поиска на странице.</param>
        /// <param name="sortString">Строка сортировки для отображения на странице.</param>
        /// <param name="searchBy">Строка поиска для фильтра вида Colonka=0350 AND Colonka2 LIKE 4333.</param>
        /// <param name="searchByType">Маска поиска для фильтра как Колонка - Тип Поиска как [NumberColumn]->[LikeType].</param>
        /// <param name="start">С какой записи выводить.</param>
        /// <param name="limit">Количество выводимых записей.</param>
        /// <returns>Список объектов на странице.</returns>
        public List<CheckupOperationView> GetWithPaging(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate, bool isAllCheckup, bool? isForAttachToEpgu, out int count, string search, string sortString, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, int start, int limit, List<long> listSelectedIds)
        {
            // The bounds are normalised once here because the same values go to both the count
            // query and the page query.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();
            // When only the last checkups are wanted, rows lacking a series or a number are
            // dropped. In the other case a single space keeps the surrounding SQL fragments apart.
            string isAllCheckupStr = isAllCheckup ? " " : " AND CheckupSerie IS NOT NULL AND CheckupNumber IS NOT NULL ";
            // Only true narrows the set to rows that are neither temporary registrations nor
            // checkups for another inspectorate. False and null both add nothing.
            string isForAttachToEpguStr = isForAttachToEpgu == true ? " AND IsTempRegistration = 0 AND IsCheckupForOtherInsp = 0 " : " ";

            // A null or empty selection takes the plain path below, where every row is unselected.
            if (listSelectedIds != null && listSelectedIds.Count > 0)
            {
                // Ids are joined into a comma list for IN and NOT IN; for example, [5, 9] becomes
                // 5,9.
                string strIds = String.Join(",", listSelectedIds);
                // The count unions the selected rows (IsSelected 1) with the rest (IsSelected 0),
                // so the raw search fragment after WHERE 1 = 1 can filter on IsSelected as well as
                // on view columns. ISNULL({0}, Inspectorate_Id) turns a null argument into a test
                // of the column against itself, which drops that condition, although rows whose
                // column is NULL still fail it. {{0}} in the interpolated string yields the
                // positional placeholder {0}, bound to the array that follows.
                count = this._unitOfWork.ExecuteQuery<int>($@"SELECT COUNT(*) FROM ( SELECT CAST(1 AS BIT) AS IsSelected, * FROM {viewName} WHERE Inspectorate_Id = ISNULL({{0}}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({{1}}, OperationDate) AND ISNULL({{2}}, OperationDate) {isAllCheckupStr}{isForAttachToEpguStr} AND Id IN({strIds})UNION SELECT CAST(0 AS BIT) AS IsSelected, * FROM {viewName} WHERE Inspectorate_Id = ISNULL({{0}}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({{1}}, OperationDate) AND ISNULL({{2}}, OperationDate) {isAllCheckupStr}{isForAttachToEpguStr} AND Id NOT IN({strIds})) t WHERE 1 = 1 {(!String.IsNullOrWhiteSpace(search) ? search : "")}", new object[] { inspectorate?.Id, startDate, endDate }).First();
                // Unlike the count, the page does not use search: it loads the whole period, then
                // applies searchBy and searchByType in memory.
                return this._unitOfWork.ExecuteQuery<CheckupOperationView>($@"SELECT * FROM {viewName} WHERE Inspectorate_Id = ISNULL({{0}}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({{1}}, OperationDate) AND ISNULL({{2}}, OperationDate) {isAllCheckupStr}{isForAttachToEpguStr}ORDER BY {orderBy}", new object[] { inspectorate?.Id, startDate, endDate }).ToList().Select(x => 
                     {
                         // IsSelected is set from the selection list rather than from SQL, with
                         // one linear list lookup per row.
                         x.IsSelected = listSelectedIds.Contains(x.Id);  
                         return x; 
                     }).ToList().WhereDynamic(searchBy, searchByType).OrderDynamic(sortString, orderBy).Skip(start).Take(limit).ToList();
            }
            // Without a selection the count still exposes an IsSelected column, fixed at 0, so a
            // search fragment that references it keeps working.
            count = this._unitOfWork.ExecuteQuery<int>($@"SELECT COUNT(*) FROM ( SELECT CAST(0 AS BIT) AS IsSelected, * FROM {viewName} WHERE Inspectorate_Id = ISNULL({{0}}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({{1}}, OperationDate) AND ISNULL({{2}}, OperationDate) {isAllCheckupStr}{isForAttachToEpguStr} ) t WHERE 1 = 1 {(!String.IsNullOrWhiteSpace(search) ? search : "")}", new object[] { inspectorate?.Id, startDate, endDate }).First();
            // OrderDynamic gets orderBy as its default sort, and then Skip and Take cut the page.
            // For example, start 20 and limit 10 return the 21st to 30th filtered rows, or fewer
            // near the end.
            return this._unitOfWork.ExecuteQuery<CheckupOperationView>($@"SELECT * FROM {viewName} WHERE Inspectorate_Id = ISNULL({{0}}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({{1}}, OperationDate) AND ISNULL({{2}}, OperationDate) {isAllCheckupStr}{isForAttachToEpguStr}ORDER BY {orderBy}", new object[] { inspectorate?.Id, startDate, endDate }).ToList().Select(x =>
            {
                // Every row is reset to unselected, so no selection state carries into this
                // result.
                x.IsSelected = false;
                return x;
            }).ToList().WhereDynamic(searchBy, searchByType).OrderDynamic(sortString, orderBy).Skip(start).Take(limit).ToList();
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
        List<CheckupOperationView> IAbstractWebRegisterDAO<CheckupOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            // Forwards to the base class overload with the same signature, so none of the flag
            // filtering or selection marking above applies here.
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
        List<CheckupOperationView> IAbstractWebRegisterDAO<CheckupOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            // Also forwards to the base, with the total returned as an ITotalCounter.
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
        List<CheckupOperationView> IAbstractWebRegisterDAO<CheckupOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            // Forwards to the base overload that returns the total as an int.
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
