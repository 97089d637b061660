/*
 * Reads car records for web grids and registration journals by composing SQL text over the vwCar
 * and vwGetByGRZ views and several table-valued functions, running it through the inherited
 * _unitOfWork, and returning CarView lists. Most methods start from a fixed SELECT, sometimes wrap
 * it to add computed columns, and append a caller-supplied filter fragment verbatim. They then
 * either sort the loaded rows in memory with OrderDynamic or hand the text to the inherited
 * GetPaging with start, limit and sort. Paged methods run the same filtered text twice: once
 * wrapped as a count, so the out count covers all matching rows, and once paged. The
 * deregistration journal builds a finished query string with BuildQueryString first and then
 * executes it through ExecuteQueryWithoutBuildQuery.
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
    /// <summary>
    /// Extends CarViewDAO, whose _unitOfWork, GetPaging, CheckSort and errorMassage are used by the
    /// methods below.
    /// </summary>
    public class CarViewWebDAO : CarViewDAO
    {
        /// <summary>
        /// Конструктор класса Data Access Object для сущности "CarView", которая введенна только для веб.
        /// </summary>
        /// <param name="context"> Контекст соединения. </param>

        public CarViewWebDAO(UnitOfWorkBase context) : base(context)
        {

        }
        /// <summary>
        /// Запрос для выборки всех(или части) записей при отображении в гриде на вкладке "Autos", (используется представление 'vwCar').
        /// </summary>
        /// <param name="personNumber">Номер владельца.</param>
        /// <param name="isArchive">Является ли архивом.</param>
        /// <param name="sortString">Скалярное выражение сортировки.</param>
        /// <param name="searchBy">Скалярное выражение для фильтрации.</param>
        /// <returns>Список объектов 'CarView'.</returns>
        public List<CarView> Get(long personNumber, bool isArchive, string sortString, string searchBy, string defaultSortBy)
        {
            // The trailing space lets searchBy be appended directly. The fragment goes after the
            // last condition, so it is expected to begin with a connective such as AND.
            var query = 
                "SELECT * FROM vwCar WHERE PersonNumber = {0} AND IsArchive = {1} ";
                
            if (!string.IsNullOrWhiteSpace(searchBy))
            {
                query += searchBy;
            }
            var queryResult = _unitOfWork.ExecuteQuery<CarView>(query, personNumber, isArchive, searchBy);
            
            // All matching rows are loaded first and only then ordered in memory by OrderDynamic,
            // with defaultSortBy passed alongside sortString. The database itself applies no ORDER
            // BY here.
            return queryResult.ToList().OrderDynamic(sortString, defaultSortBy).ToList();
        }

        /// <summary>
        /// Запрос для выборки записей при отображении в гриде на вкладке "Autos", (используется представление 'vwCar').
        /// </summary>
        /// <param name="personNumber">Номер владельца.</param>
        /// <param name="isArchive">Является ли архивом.</param>
        /// <param name="start">Начало.</param>
        /// <param name="limit">Лимит.</param>
        /// <param name="sort">Сортировка.</param>
        /// <param name="searchBy">Фильтрация.</param>
        /// <param name="count">Счётчик.</param>
        /// <returns>Список объектов 'CarView'.</returns>
        public List<CarView> GetWithPagingForGetCarViewOnPersonNumber(long personNumber, bool isArchive, int start,
            int limit,
            string sort, string searchBy, out int count, List<long> selectedCarsIds = null)
        {
            var query =
                "SELECT * FROM vwCar WHERE PersonNumber = {0} AND IsArchive = {1} ";
            // When selected ids are given, the base query becomes a derived table with an extra
            // IsChecked bit column: 1 for rows whose Car_Id is in the list, otherwise 0. For ids
            // [5, 9] the test reads Car_Id IN (5,9). The outer WHERE 1=1 keeps the appended
            // searchBy valid in both shapes.
            if (selectedCarsIds != null && selectedCarsIds.Count != 0)
            {
                var ids = string.Join(",", selectedCarsIds);
                query = "SELECT * FROM(SELECT CAST(CASE WHEN  Car_Id IN (" + ids + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked ,* FROM(" + query + ") t) t WHERE 1=1";
            }
            if (!string.IsNullOrWhiteSpace(searchBy))
            {
                query += searchBy;
            }
            // The count wraps the full filtered query before paging, so it is the total number of
            // matching rows, not the size of the returned page. It must be built from the same
            // text as the paged query, or the grid total and its rows disagree.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", personNumber, isArchive)
                .First();
            // GetPaging receives the unpaged text plus start, limit and sort. The two placeholder
            // values are passed again because the paged text still contains {0} and {1}.
            return
                _unitOfWork.ExecuteQuery<CarView>(GetPaging(query, start, limit, sort), personNumber, isArchive)
                    .ToList();
        }

        /// <summary>
        /// Запрос для выборки записей по списку идентификаторов, (используется представление 'vwCar').
        /// </summary>
        /// <param name="list">Список идентификаторов.</param>
        /// <returns>Список объктов 'CarView'.</returns>
        public List<CarView> GetCarsByIds(List<long> list)
        {
            // Ids are joined into a comma-separated literal, so [3, 7] gives IN (3,7). No owner or
            // archive filter applies here.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE Id IN (" + string.Join(",", list) + ")")
                .ToList();
        }

        /// <summary>
        /// Запрос для выборки записей при отображении окна "Choice of vehicle", (используется представление 'vwCar').
        /// </summary>
        /// <param name="personNumber">Номер владельца.</param>
        /// <param name="isArchive">Является ли архивом.</param>
        /// <param name="sort">Скалярное выражение для сортировки.</param>
        /// <param name="search">Скалярное выражение для фильтрации.</param>
        /// <param name="listSelectedIds">Список выбранных идентификаторов.</param>
        /// <param name="count">Кол-во записей.</param>
        /// <param name="listIds">Список идентификаторов.</param>
        /// <param name="start">Начало.</param>
        /// <param name="limit">Лимит.</param>
        /// <returns>Список объктов 'CarView'.</returns>
        public List<CarView> GetWithPagingSelectedCars(long personNumber, bool isArchive, string sort, string search,
            List<long> listSelectedIds, out int count, ref List<long> listIds, int start, int limit)
        {
            try
            {
                // Both branches below wrap this text, so the search fragment is always appended
                // after WHERE 1=1.
                var query = "SELECT * FROM vwCar WHERE PersonNumber = {0} AND IsArchive = {1}";

                if (listSelectedIds != null && listSelectedIds.Count != 0)
                {
                    var ids = string.Join(",", listSelectedIds);
                    // Adds IsChecked, set to 1 for ids in listSelectedIds, and GrzSerieNumber.
                    // GrzSerieNumber left-pads GrzNumber with zeros to six characters, then
                    // appends GrzSerie and GrzRegion separated by spaces. Example: GrzNumber 123
                    // has LEN 3, so SUBSTRING('000000', 1, 3) yields '000' and the value starts
                    // '000123 '. Numbers of six or more digits get no padding, because the inner
                    // SUBSTRING caps the measured length at 6.
                    query = "SELECT * FROM(SELECT CAST(CASE WHEN Id IN (" + ids +
                            ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked " +
                            ",(SUBSTRING('000000', 1, 6 - LEN(SUBSTRING(CAST(GrzNumber AS VARCHAR), 1, 6)))+CAST(GrzNumber AS VARCHAR)+' '+GrzSerie+ ' ' + CAST(GrzRegion As varchar(6))) AS GrzSerieNumber, * FROM(" +
                            query + ") t) t WHERE 1=1";
                }
                else
                {
                    // Same shape when nothing is selected: IsChecked is 0 for every row, so
                    // callers see the same columns either way.
                    query = "SELECT * FROM(SELECT CAST(0 AS BIT ) AS IsChecked, " +
                            "(SUBSTRING('000000', 1, 6 - LEN(SUBSTRING(CAST(GrzNumber AS VARCHAR), 1, 6)))+CAST(GrzNumber AS VARCHAR)+' '+GrzSerie+ ' ' + CAST(GrzRegion As varchar(6))) AS GrzSerieNumber , * FROM(" +
                            query + ") t) t WHERE 1=1";
                }
                if (!string.IsNullOrEmpty(search))
                {
                    query += search;
                }

                // The ids of all matching rows, not just one page, go back through the ref
                // parameter. count is taken from that list, so one query gives the caller both the
                // total and the full id set.
                listIds = _unitOfWork.ExecuteQuery<long>("SELECT Id FROM (" + query + ") t", personNumber,isArchive).ToList();
                count = listIds.Count;
                // When nothing matches, the paged query is skipped and an empty list is returned.
                if (count>0)
                {
                    return _unitOfWork.ExecuteQuery<CarView>(GetPaging(query, start, limit, sort), personNumber,isArchive).ToList();
                }
                return new List<CarView>();
            }
            catch (Exception ex)
            {
                // Any failure, including one from the id query, is rethrown as a new Exception
                // with errorMassage as its message and the original as the inner exception.
                // listIds may already have been replaced by then.
                throw new Exception(errorMassage, ex);
            }
        }

        /// <summary>
        /// Запрос для выборки записей 'CarView' по установленным процедурам(если выбрано "Sign of deregistration"), (используется функция 'fnGetStealingRegisterDiscardPsmSvrCar').
        /// </summary>
        /// <param name="sort">Скалярное выражение для сортировки.</param>
        /// <param name="sortBy">Скалярное выражение для сортировки.</param>
        /// <param name="searchBy">Скалярное выражение для фильтрации.</param>
        /// <returns>Список объектов 'CarView'.</returns>
        public List<CarView> GetStealingRegisterDiscardPsmSvrCar(string sort, string sortBy, string searchBy)
        {
            var query = "Select * from fnGetStealingRegisterDiscardPsmSvrCar()";
            var queryNoOrderBy = "";
            if (!string.IsNullOrWhiteSpace(searchBy))
            {
                // The search fragment starts with AND, so after ' Where ' is added the first
                // occurrence of AND is removed to keep the clause valid. For example, 'AND Mark =
                // 1' becomes '... Where  Mark = 1'.
                queryNoOrderBy = query + " Where " + searchBy;
                queryNoOrderBy = queryNoOrderBy.Remove(queryNoOrderBy.IndexOf("AND"), 3);
            }
            else
            {
                queryNoOrderBy = query;
            }
            // These columns are not ordered in SQL. sortBy is compared with them after ' ASC' or '
            // DESC' is stripped, so 'EngineNumberText DESC' matches EngineNumberText.
            List<string> ignoreForSorting =
                new List<string> { "WorkNumberText", "EngineNumberText", "TransmissionNumberText", "AllAxleNumbersText",
                "MainAxleNumberText"};

            // Any other non-blank sortBy gets an ORDER BY built by CheckSort appended to the SQL.
            // For a listed column, rows are loaded and sorted in memory by OrderDynamic using the
            // separate sort argument, not sortBy.
            if (!string.IsNullOrWhiteSpace(sortBy) &&
                !ignoreForSorting.Contains(sortBy.Replace(" ASC", "").Replace(" DESC", "")))
            {
                queryNoOrderBy += " order By " + CheckSort(sortBy);
            }
            else if (sortBy != null && ignoreForSorting.Contains(sortBy.Replace(" ASC", "").Replace(" DESC", "")))
                return
                    _unitOfWork.ExecuteQuery<CarView>(queryNoOrderBy).ToList().OrderDynamic(sort, "").ToList();

            // Reached when sortBy is null or blank, or after an SQL ORDER BY was appended. In the
            // blank case, rows come back in whatever order the function returns them.
            return _unitOfWork.ExecuteQuery<CarView>(queryNoOrderBy).ToList();
        }

        /// <summary>
        /// Запрос для выборки записей CarView, при по установленным процедурам(если выбрано "Theft Register Journal"), (используется функция 'fnGetStealingregisterCar').
        /// </summary>
        /// <param name="start">Начало.</param>
        /// <param name="limit">Лимит.</param>
        /// <param name="sortBy">Сортировка.</param>
        /// <param name="count">Счётчик.</param>
        /// <param name="searchBy">Фильтрация.</param>
        /// <returns>Список объектов 'CarView'.</returns>
        public List<CarView> GetStealingRegisterWithPaging(int start, int limit, string sortBy, out int count, string searchBy)
        {
            // Filtering works as in GetStealingRegisterDiscardPsmSvrCar: ' Where ' is added and
            // the leading AND of searchBy is removed.
            var query = "Select * from fnGetStealingregisterCar()";

            var queryNoOrderBy = "";
            if (!string.IsNullOrWhiteSpace(searchBy))
            {
                queryNoOrderBy = query + " Where " + searchBy;
                queryNoOrderBy = queryNoOrderBy.Remove(queryNoOrderBy.IndexOf("AND"), 3);
            }
            else
            {
                queryNoOrderBy = query;
            }
            // The count reuses the filtered text by replacing every asterisk with Count(*), which
            // turns 'Select *' into 'Select Count(*)'. It runs before paging, so it counts all
            // matching rows.
            count = _unitOfWork.ExecuteQuery<int>(queryNoOrderBy.Replace("*", "Count(*)")).First();
            // Ordering is left to GetPaging through sortBy. No in-memory sort or ignored-column
            // check applies here.
            return _unitOfWork.ExecuteQuery<CarView>(GetPaging(queryNoOrderBy, start, limit, sortBy)).ToList();
        }

        /// <summary>
        /// Запрос для выборки записей CarView при выборе процедур(если выбрано "Theft Register"), (используется функция 'fnGetStealingregisterCar').
        /// </summary>
        /// <param name="sort">Скалярное выражение для сортировки.</param>
        /// <param name="sortBy">Скалярное выражение для сортировки.</param>
        /// <param name="searchBy">Скалярное выражение для фильтрации.</param>
        /// <returns>Список объктов 'CarView'.</returns>
        public List<CarView> GetStealingRegister(string sort, string sortBy, string searchBy)
        {
            // Same filtering and sorting rules as GetStealingRegisterDiscardPsmSvrCar, but over
            // fnGetStealingregisterCar.
            var query = "Select * from fnGetStealingregisterCar()";

            var queryNoOrderBy = "";
            if (!string.IsNullOrWhiteSpace(searchBy))
            {
                queryNoOrderBy = query + " Where " + searchBy;
                queryNoOrderBy = queryNoOrderBy.Remove(queryNoOrderBy.IndexOf("AND"), 3);
            }
            else
            {
                queryNoOrderBy = query;
            }
            List<string> ignoreForSorting =
                new List<string> { "WorkNumberText", "EngineNumberText", "TransmissionNumberText", "AllAxleNumbersText",
                "MainAxleNumberText"};

            if (!string.IsNullOrWhiteSpace(sortBy) && !ignoreForSorting.Contains(sortBy.Replace(" ASC", "").Replace(" DESC", "")))
            {
                queryNoOrderBy += " order By " + CheckSort(sortBy);
            }
            else if (sortBy != null && ignoreForSorting.Contains(sortBy.Replace(" ASC", "").Replace(" DESC", "")))
                return _unitOfWork.ExecuteQuery<CarView>(queryNoOrderBy).ToList().OrderDynamic(sort, "").ToList();

            return _unitOfWork.ExecuteQuery<CarView>(queryNoOrderBy).ToList();
        }

        /// <summary>
        /// Запрос для выборки записей 'CarView' в Журнале регистрации автомашин.
        /// </summary>
        /// <param name="inspectorateId">Инспекция.</param>
        /// <param name="startDate">Начальная дата.</param>
        /// <param name="endDate">Конечная дата.</param>
        /// <param name="showChanges">Отображать изменения.</param>
        /// <param name="onlyGrzChange">Только изменения ГРЗ.</param>
        /// <param name="registeredUniversal">Зарегистрированных из универсальной инспекции, включая ТО.</param>
        /// <param name="operationInspectorate">Действующие в настоящее время, независимо для какой инспекции</param>
        /// <returns>Список объектов 'CarView'.</returns>
        public List<CarView> GetForRegisterCarJournal(long? inspectorateId, DateTime? startDate, DateTime? endDate, bool showChanges, bool onlyGrzChange, bool registeredUniversal, bool operationInspectorate)
        {
            // startDate is moved to the start of its day only when it has a value, because its
            // absence selects the query shapes with no lower bound. endDate always goes through
            // EndOfDay, including when it is null.
            if (startDate.HasValue)
                startDate = startDate.StartOfDay();

            endDate = endDate.EndOfDay();
           
            // showChanges picks fnGetCar or fnGetCarWithChanges. registeredUniversal switches the
            // row filter from Inspectorate_Id to RegisteredInspectorate_Id. A startDate adds the
            // condition that RegistrationDate, DeregistrationDate or ChangeDate is on or after it.
            if (!showChanges)
            {
                if (!registeredUniversal)
                {
                    if (startDate.HasValue)
                    {
                        if (inspectorateId.HasValue)
                        {
                            // Placeholders: {0} is inspectorateId, {1} endDate, {2} startDate and
                            // {3} operationInspectorate. With operationInspectorate true the
                            // Inspectorate_Id condition is dropped, giving 'WHERE  {2} IS NOT NULL
                            // ...', yet inspectorateId is still passed to fnGetCar as its first
                            // argument.
                            string query = "SELECT * FROM fnGetCar({0}, {1}, 0, {3}) " + (operationInspectorate ? " WHERE " : "WHERE Inspectorate_Id = {0} AND") + " {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})";

                            return _unitOfWork.ExecuteQuery<CarView>(query, inspectorateId, endDate, startDate, operationInspectorate).ToList();
                        }
                        #region Query1
                        // inspectorateId has no value here, but it is still passed as {0} so the
                        // placeholder numbering matches the query above.
                        var queryNoInspectorate = "SELECT * FROM fnGetCar({0}, {1}, 0, {3}) WHERE {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})";
                        return _unitOfWork.ExecuteQuery<CarView>(queryNoInspectorate, inspectorateId, endDate, startDate, operationInspectorate).ToList();
                        
                        #endregion
                    }
                    else
                    {
                        if (inspectorateId.HasValue)
                        {
                            // Without startDate, the last two fnGetCar arguments are DEFAULT and
                            // only inspectorateId and endDate are supplied.
                            var query = "SELECT * FROM fnGetCar({0}, {1}, DEFAULT, DEFAULT) WHERE Inspectorate_Id = {0}";

                            return _unitOfWork.ExecuteQuery<CarView>(query, inspectorateId, endDate).ToList();
                        }
                        #region QueryNo
                        var queryForAll = "SELECT * FROM fnGetCar({0}, {1}, DEFAULT, DEFAULT)";

                        return _unitOfWork.ExecuteQuery<CarView>(queryForAll, inspectorateId, endDate).ToList();
                        
                        #endregion
                    }
                }
                else
                {
                    if (startDate.HasValue)
                    {
                        // The universal branch passes 1 and 0 as the last fnGetCar arguments and
                        // does not use operationInspectorate. Rows must match
                        // RegisteredInspectorate_Id, and {2} is again startDate.
                        var query = "SELECT * FROM fnGetCar({0}, {1}, 1, 0) WHERE RegisteredInspectorate_Id = {0} AND {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})";

                        return _unitOfWork.ExecuteQuery<CarView>(query, inspectorateId, endDate, startDate).ToList();
                    }
                    else
                    {
                        #region QueryNo
                        var queryForAll = "SELECT* FROM fnGetCar({0}, {1}, 1, 0) WHERE RegisteredInspectorate_Id = {0}";

                        return _unitOfWork.ExecuteQuery<CarView>(queryForAll, inspectorateId, endDate).ToList();
                        
                        #endregion
                    }
                }
            }
            else
            {
                if (!registeredUniversal)
                {
                    if (startDate.HasValue)
                    {
                        if (inspectorateId.HasValue)
                        {
                            // With changes, {3} is onlyGrzChange and {4} is operationInspectorate,
                            // while {2} stays startDate for the date conditions.
                            string query = "SELECT * FROM fnGetCarWithChanges({0}, {1}, {3}, {4}) " + (operationInspectorate ? " WHERE " : "WHERE Inspectorate_Id = {0} AND") + " {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})";

                            return _unitOfWork.ExecuteQuery<CarView>(query, inspectorateId, endDate, startDate, onlyGrzChange, operationInspectorate).ToList();
                        }
                        #region Query1                        
                        var queryForAll = "SELECT * FROM fnGetCarWithChanges({0}, {1}, {3}, {4}) WHERE {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})";

                        return _unitOfWork.ExecuteQuery<CarView>(queryForAll, inspectorateId, endDate, startDate, onlyGrzChange, operationInspectorate).ToList();
                       
                        #endregion

                    }
                    else
                    {
                        if (inspectorateId.HasValue)
                        {
                            // Without startDate the numbering shifts: {2} is onlyGrzChange and {3}
                            // is operationInspectorate, so the argument list must keep this order.
                            var query = "SELECT* FROM fnGetCarWithChanges({0}, {1}, {2}, {3}) " + (operationInspectorate ? "" : "WHERE Inspectorate_Id = {0} ");

                            return _unitOfWork.ExecuteQuery<CarView>(query, inspectorateId, endDate, onlyGrzChange, operationInspectorate).ToList();
                        }
                        #region QueryNo
                        var queryForAll = "SELECT* FROM fnGetCarWithChanges({0}, {1}, {2}, {3})";

                        return _unitOfWork.ExecuteQuery<CarView>(queryForAll, inspectorateId, endDate, onlyGrzChange, operationInspectorate).ToList();
                        
                        #endregion
                    }
                }
                else
                {
                    if (startDate.HasValue)
                    {
                        // The universal changes branch passes DEFAULT as the last function
                        // argument, so operationInspectorate is not supplied.
                        var query = "SELECT * FROM fnGetCarWithChanges({0}, {1}, {3}, DEFAULT) WHERE RegisteredInspectorate_Id = {0} AND {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})";

                        return _unitOfWork.ExecuteQuery<CarView>(query, inspectorateId, endDate, startDate, onlyGrzChange).ToList();
                    }
                    else
                    {
                        #region QueryNo
                        var queryForAll = "SELECT * FROM fnGetCarWithChanges({0}, {1}, {2}, DEFAULT) WHERE RegisteredInspectorate_Id = {0}";

                        return _unitOfWork.ExecuteQuery<CarView>(queryForAll, inspectorateId, endDate, onlyGrzChange).ToList();
                        
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Запрос для выборки записей CarView в Журнале регистрации автомашин ГРЗ
        /// </summary>
        /// <param name="inspectorate">Инспекция.</param>
        /// <param name="start">Начало.</param>
        /// <param name="limit">Лимит.</param>
        /// <param name="sort">Сортировка.</param>
        /// <param name="search">Фильтрация.</param>
        /// <param name="count">Счётчик.</param>
        /// <returns>Список объектов 'CarView'.</returns>
        public List<CarView> GetForRegisterGetByGRZ(Inspectorate inspectorate, int start, int limit, string sort, string search, out int count)
        {
            var query = "SELECT * FROM vwGetByGRZ";

            if (inspectorate != null)
            {
                // The id is written into the text directly rather than through a placeholder,
                // which is why no arguments are passed to ExecuteQuery below.
                query += string.Format(" WHERE Inspectorate_Id = {0}", inspectorate.Id);
            }

            var queryNoOrderBy = "";
            if (!string.IsNullOrWhiteSpace(search))
            {
                // With an inspectorate, the WHERE already exists and search, which starts with
                // AND, is appended after a space. Without one, ' Where ' is added and the first
                // AND is removed.
                queryNoOrderBy = query + (inspectorate == null ? " Where " : " ") + search;
                if (inspectorate == null)
                    queryNoOrderBy = queryNoOrderBy.Remove(queryNoOrderBy.IndexOf("AND"), 3);
            }
            else
            {
                queryNoOrderBy = query;
            }


            // Same asterisk-to-Count(*) rewrite as GetStealingRegisterWithPaging, counting all
            // matching rows before paging.
            count = _unitOfWork.ExecuteQuery<int>(queryNoOrderBy.Replace("*", "Count(*)")).First();

            return
                _unitOfWork.ExecuteQuery<CarView>(GetPaging(queryNoOrderBy, start, limit, sort)).ToList();
        }

        /// <summary>
        /// Выбор количества операций для конкретной автомашины по CarView.Id, (используется представление 'OperationSet_CarOperation').
        /// </summary>
        /// <param name="carId">Идентификатор 'CarView'.</param>
        /// <returns>Количество операций.</returns>
        public int GetCountOperationForCurrentCar(long carId)
        {
            // COUNT always yields one row, so First takes that scalar; it is 0 when the car has no
            // rows in OperationSet_CarOperation.
            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(Id) FROM OperationSet_CarOperation WHERE Car_Id = {0}", carId).First();
        }
        /// <summary>
        /// Запрос для выборки записей 'CarView' на вкладке "Constraints", (используется представление 'vwCar').
        /// </summary>
        /// <param name="personNumber">Номер владельца.</param>
        /// <returns>Строка запроса.</returns>
        protected string GetQueryCarViewsWithConstraints(long personNumber)
        {
            // personNumber is formatted into the SQL text directly. Archived cars and cars with
            // IsInConstraint other than 1 are always excluded.
            return
                String.Format("SELECT * FROM vwCar WHERE PersonNumber = {0} AND IsArchive = 0 AND IsInConstraint = 1", personNumber);
        }
        /// <summary>
        /// Запрос для выборки записей 'CarView' на вкладке "Constraints", (используется представление 'vwCar').
        /// </summary>
        /// <param name="personNumber">Номер владельца.</param>
        /// <returns>Список объектов 'CarView'.</returns>
        public List<CarView> GetCarViewsWithConstraints(long personNumber)
        {
            try
            {
                var query = GetQueryCarViewsWithConstraints(personNumber);

                return _unitOfWork.ExecuteQuery<CarView>(query).ToList();
            }
            catch (Exception ex)
            {
                // Failures are rethrown with a fixed message naming this method and the original
                // exception as inner exception.
                throw new Exception("Ошибка в методе GetCarViewsWithConstraints.", ex);
            }
        }

        /// <summary>
        /// Counts first, then fetches one page only when the count is positive, converting each
        /// RegisterCarJournalView row to a CarView. Only the properties copied below are set; every
        /// other CarView property keeps its default.
        /// </summary>
        public List<CarView> GetRegisterCarJournalWithDeregestration(bool registeredUniversal, bool operationInspectorate,
            bool onlyGrzChange,
            long? inspectorateId, DateTime? startDate, DateTime? endDate, int start, int limit, string search,
            string sort,
            out int count)
        {
            // Unlike GetForRegisterCarJournal, startDate goes through StartOfDay even when it has
            // no value.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // The query string comes fully built from
            // GetRegisterCarJournalWithDeregestrationQuery, so it runs without further arguments.
            // Single expects exactly the one row a COUNT returns.
            count =
                _unitOfWork.ExecuteQueryWithoutBuildQuery<int>(
                    GetRegisterCarJournalWithDeregestrationQuery(registeredUniversal, operationInspectorate,
                        onlyGrzChange,
                        inspectorateId, startDate, endDate, search,
                        true)).Single();

            var list = new List<CarView>();

            if (count > 0)
            {
                // The paged query is built from the non-count form with the same filters, so the
                // page agrees with the count.
                foreach (var item in _unitOfWork.ExecuteQueryWithoutBuildQuery<Core.Data.Domain.Registration.Views.RegisterCarJournalView>(
                                    GetPaging(
                                        GetRegisterCarJournalWithDeregestrationQuery(registeredUniversal,
                                            operationInspectorate, onlyGrzChange, inspectorateId,
                                            startDate,
                                            endDate, search), start, limit, sort)).ToList())
                {
                    list.Add(new CarView
                    {
                        AggregateDocument = item.AggregateDocument,
                        CarName = item.CarName,
                        ChangeDate = item.ChangeDate,
                        Color = item.Color,
                        DeregistrationDate = item.DeregistrationDate,
                        DiscardPsm = item.DiscardPsm,
                        DiscardSvr = item.DiscardSvr,
                        EngineNumber = item.EngineNumber,
                        Id = item.Id,
                        IssuedGrz = item.IssuedGrz,
                        IssuedPsm = item.IssuedPsm,
                        IssuedSvr = item.IssuedSvr,
                        MainAxleNumber = item.MainAxleNumber,
                        Mark = item.Mark,
                        Number = item.Number,
                        OwnershipDocument = item.OwnershipDocument,
                        Person_Id = item.Person_Id,
                        PersonAddress = item.PersonAddress,
                        PersonGroupName = item.PersonGroupName,
                        PersonName = item.PersonName,
                        RegistrationDate = item.RegistrationDate,
                        SpecialNotes = item.SpecialNotes,
                        SvrNotes = item.SvrNotes,
                        TransmissionNumber = item.TransmissionNumber,
                        WorkNumber = item.WorkNumber
                    });
                }

                return list;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// Builds the journal query over fnGetCarWithChangesAndDeregistration and returns it as a
        /// finished string from BuildQueryString. The function always receives inspectorateId,
        /// endDate, onlyGrzChange and operationInspectorate. WHERE 1 = 1 lets each optional
        /// condition begin with AND.
        /// </summary>
        protected string GetRegisterCarJournalWithDeregestrationQuery(bool registeredUniversal, bool operationInspectorate,
            bool onlyGrzChange, long? inspectorateId, DateTime? startDate, DateTime? endDate, string search,
            bool isCount = false)
        {
            var query = "SELECT * FROM [dbo].[fnGetCarWithChangesAndDeregistration]({0}, {1}, {2}, {3}) " +
                        "WHERE 1 = 1";

            // The Inspectorate_Id filter applies only when neither operationInspectorate nor
            // registeredUniversal is set and an id is given. registeredUniversal always filters on
            // RegisteredInspectorate_Id instead.
            if (!operationInspectorate && !registeredUniversal && inspectorateId.HasValue)
            {
                query += " AND Inspectorate_Id = {0}";
            }

            if (registeredUniversal)
            {
                query += " AND RegisteredInspectorate_Id = {0}";
            }

            if (startDate != null)
            {
                // Only ChangeDate is compared with startDate here. GetForRegisterCarJournal also
                // checks RegistrationDate and DeregistrationDate.
                query += " AND ChangeDate >= {4}";
            }

            if (!string.IsNullOrWhiteSpace(search))
            {
                // search is appended after a space and is expected to begin with AND.
                query = query + " " + search;
            }

            if (isCount)
            {
                // For the count, the whole filtered text becomes a derived table. COUNT(Number)
                // counts only rows whose Number is not NULL.
                query = "SELECT COUNT(Number) FROM (" + query + ")t";
            }

            // Array positions map to placeholders {0} to {4}. startDate stays at index 4 even when
            // no {4} appears, so reordering this array changes which value each placeholder
            // receives.
            object[] parameters = new object[] { inspectorateId, endDate, onlyGrzChange, operationInspectorate, startDate };
            return _unitOfWork.BuildQueryString(query, parameters);
        }
    }
}
