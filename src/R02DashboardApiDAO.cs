/*
 * Serves dashboard statistics by running raw SQL over car, mark and mark group views, each query
 * optionally narrowed to one mark group and one inspectorate. Every public method builds the same
 * two optional WHERE fragments. generateMarkGroupSql looks up the group's level to pick the
 * column. The methods then bind markGroup_Id as {0} and inspectorate_id as {1}, even when a
 * fragment is absent. Any failure is rethrown as an ApplicationException carrying the method name,
 * with the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class R02DashboardApiDAO : AbstractDAO
    {
        #region CRUD
        public R02DashboardApiDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
        #endregion

        /// <summary>
        /// Returns a fragment bound to placeholder {0}, where the level picks the vwMarkGroup
        /// column, e.g. GroupLevel 2 gives " AND mg.Level2_Id = {0} ". The placeholder is appended
        /// after Format, so it stays literal. An unknown id throws, and the catch below wraps that
        /// once more.
        /// </summary>
        private string generateMarkGroupSql(long? markGroup_Id)
        {
            try
            {

                //Проверяем группу марок
                if (markGroup_Id.HasValue)
                {
                    var markGroup = _unitOfWork.DbSet<MarkGroup>().FirstOrDefault(x => x.Id == markGroup_Id.Value);
                    if (markGroup == null) throw new ApplicationException(string.Format("Отсутствует группа марок с Id: {0}", markGroup_Id));
                    return string.Format(" AND mg.Level{0}_Id = ", markGroup.GroupLevel) + @"{0} ";
                }
                // Callers test HasValue before calling, so this null is never concatenated into
                // their SQL.
                return null;
            }
            catch (Exception exc)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }

        /// <summary>
        /// Counts this calendar year's checkups, with {2} set to the current year from the server
        /// clock. Inspectorates with Code 0 and checkups flagged as made in another region are
        /// skipped. The list holds one row with the total.
        /// </summary>
        public List<R02DashboardCheckupByInspectorateView> GetCheckupByInspectorate(long? markGroup_Id, long? inspectorate_id)
        {
            try
            {
                string markGroupWhere = string.Empty;
                string inspectorateWhere = string.Empty;

                //Формируем условия поиска
                if (markGroup_Id.HasValue) markGroupWhere = generateMarkGroupSql(markGroup_Id);
                // The index {1} is tied to inspectorate_id's position in the ExecuteQuery argument
                // list, so that argument order must not change.
                if (inspectorate_id.HasValue) inspectorateWhere = @" AND c.Inspectorate_Id = {1}";


                return _unitOfWork.ExecuteQuery<R02DashboardCheckupByInspectorateView>(
                    @"SELECT 
    COUNT(*) AS CheckupCount
FROM 
    vwCheckupOperation ch(NOLOCK)
    RIGHT JOIN InspectorateSet i ON i.Id = ch.Inspectorate_Id
JOIN 
    vwCar c ON c.Car_Id = ch.Car_Id
JOIN 
    MarkSet m(NOLOCK) ON m.Id = c.Mark_Id
JOIN 
    vwMarkGroup mg(NOLOCK) ON mg.CarName_Id = m.CarName_Id
WHERE 
    i.Code <> 0 
    AND ch.IsCheckupInOtherRegion = 0
    AND YEAR(ch.OperationDate) = {2} " + markGroupWhere + inspectorateWhere
                    , markGroup_Id, inspectorate_id, DateTime.Now.Year).ToList();
            }
            catch (Exception exc)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }

        /// <summary>
        /// Returns one row per issue year of non-archived cars. The year is cast to text to fill
        /// GroupValue, the same string column the other grouping methods fill, and the order
        /// follows the numeric year.
        /// </summary>
        public List<R02DashboardCarByGroupView> GetCarByYear(long? markGroup_Id, long? inspectorate_id)
        {
            try
            {
                string markGroupWhere = string.Empty;
                string inspectorateWhere = string.Empty;

                //Формируем условия поиска
                if (markGroup_Id.HasValue) markGroupWhere = generateMarkGroupSql(markGroup_Id);
                if (inspectorate_id.HasValue) inspectorateWhere = @" AND c.Inspectorate_Id = {1}";

                return _unitOfWork.ExecuteQuery<R02DashboardCarByGroupView>(
                    @"SELECT 
    CAST(c.IssueYear AS varchar) AS GroupValue, 
    COUNT(*) AS CarCount
FROM 
    vwCar c(NOLOCK)
JOIN 
    MarkSet m(NOLOCK) ON m.Id = c.Mark_Id
JOIN 
    vwMarkGroup mg(NOLOCK) ON mg.CarName_Id = m.CarName_Id
WHERE 
    c.IsArchive = 0 " + markGroupWhere + inspectorateWhere +
" GROUP BY c.IssueYear ORDER BY c.IssueYear"
                    , markGroup_Id, inspectorate_id).ToList();
            }
            catch (Exception exc)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }

        /// <summary>
        /// Counts non-archived cars per owner group, folding the two КФХ groups into 'ИП' inside
        /// the subquery so they are grouped as one; all other group names pass through unchanged.
        /// </summary>
        public List<R02DashboardCarByGroupView> GetCarByOwnerGroup(long? markGroup_Id, long? inspectorate_id)
        {
            try
            {
                string markGroupWhere = string.Empty;
                string inspectorateWhere = string.Empty;

                //Формируем условия поиска
                if (markGroup_Id.HasValue) markGroupWhere = generateMarkGroupSql(markGroup_Id);
                if (inspectorate_id.HasValue) inspectorateWhere = @" AND c.Inspectorate_Id = {1}";

                return _unitOfWork.ExecuteQuery<R02DashboardCarByGroupView>(
                    @"SELECT 
    GroupValue,
    COUNT(*) AS CarCount
FROM(
    SELECT 
        CASE 
            WHEN c.PersonGroupName = 'КФХ (ЮЛ)' THEN 'ИП'
            WHEN c.PersonGroupName = 'КФХ (ФЛ)' THEN 'ИП'
            ELSE c.PersonGroupName
        END AS GroupValue
    FROM 
        vwCar c(NOLOCK)
    JOIN 
        MarkSet m(NOLOCK) ON m.Id = c.Mark_Id
    JOIN 
        vwMarkGroup mg(NOLOCK) ON mg.CarName_Id = m.CarName_Id
    WHERE 
        c.IsArchive = 0 " + markGroupWhere + inspectorateWhere + @") t
GROUP BY GroupValue ORDER BY GroupValue"
                    , markGroup_Id, inspectorate_id).ToList();
            }
            catch (Exception exc)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }

        /// <summary>
        /// Cars with no category are grouped under 'НЕ УКАЗАНА'. The same ISNULL expression is
        /// repeated in GROUP BY and ORDER BY because SQL Server cannot group by a select alias.
        /// </summary>
        public List<R02DashboardCarByGroupView> GetCarByCategory(long? markGroup_Id, long? inspectorate_id)
        {
            try
            {
                string markGroupWhere = string.Empty;
                string inspectorateWhere = string.Empty;

                //Формируем условия поиска
                if (markGroup_Id.HasValue) markGroupWhere = generateMarkGroupSql(markGroup_Id);
                if (inspectorate_id.HasValue) inspectorateWhere = @" AND c.Inspectorate_Id = {1}";

                return _unitOfWork.ExecuteQuery<R02DashboardCarByGroupView>(
                    @"SELECT 
    ISNULL(c.Category, 'НЕ УКАЗАНА') AS GroupValue, 
    COUNT(*) AS CarCount
FROM 
    vwCar c(NOLOCK)
JOIN 
    MarkSet m(NOLOCK) ON m.Id = c.Mark_Id
JOIN 
    vwMarkGroup mg(NOLOCK) ON mg.CarName_Id = m.CarName_Id
WHERE 
    c.IsArchive = 0 " + markGroupWhere + inspectorateWhere +
" GROUP BY ISNULL(c.Category, 'НЕ УКАЗАНА') ORDER BY ISNULL(c.Category, 'НЕ УКАЗАНА')"
                    , markGroup_Id, inspectorate_id).ToList();
            }
            catch (Exception exc)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }

        /// <summary>
        /// Returns one row of totals for the given year: registered cars, checked-up cars, arrested
        /// cars, cars in operation (checked up and not arrested), cars issued more than ten years
        /// before, and engine power sums for each. A car counts as arrested when it is under
        /// constraint and its constraint type name starts with 'АРЕСТ'. Over an empty set COUNT
        /// gives 0 while the SUM columns come back NULL.
        /// </summary>
        public List<R02DashboardCarStatisticByYear> GetCarStatisticByYear(int year, long? markGroup_Id, long? inspectorate_id)
        {
            try
            {
                string markGroupWhere = string.Empty;
                string inspectorateWhere = string.Empty;

                //Формируем условия поиска
                if (markGroup_Id.HasValue) markGroupWhere = generateMarkGroupSql(markGroup_Id);
                if (inspectorate_id.HasValue) inspectorateWhere = @" AND c.Inspectorate_Id = {1}";

                //Если за текущий год, то тянем данные из таблицы car, так как есть более свежие данные по техосмотрам
                if (year == DateTime.Now.Year)
                {
                    // Checkup state here is the current HasNoCheckup flag on vwCar, not a dated
                    // checkup.
                    return _unitOfWork.ExecuteQuery<R02DashboardCarStatisticByYear>(
                    @"SELECT 
    COUNT(*) AS RegisteredCount,
    SUM(CASE WHEN c.HasNoCheckup = 0 THEN 1 ELSE 0 END) AS CheckupFromRegisteredCount,
   SUM(CASE WHEN c.IsArrested = 1 THEN 1 ELSE 0 END) AS ArrestedFromRegisteredCount,
   SUM(CASE WHEN c.HasNoCheckup = 0 AND NOT(c.IsArrested = 1) THEN 1 ELSE 0 END) InExploitationCount, 
    SUM(CASE WHEN c.IssueYear < {2} THEN 1 ELSE 0 END) AS Older10YearsCount, 
    SUM(EnginePowerLS) AS EnginePowerLSTotal, 
    SUM(CASE WHEN c.HasNoCheckup = 0 THEN EnginePowerLS ELSE 0 END) AS CheckupFromRegisteredEnginePowerLS, 
    SUM(CASE WHEN c.IsArrested = 1 THEN EnginePowerLS ELSE 0 END) AS ArrestedFromRegisteredEnginePowerLS,
    SUM(CASE WHEN c.HasNoCheckup = 0 AND NOT(c.IsArrested = 1) THEN EnginePowerLS ELSE 0 END) InExploitationEnginePowerLS
FROM (select *, (CASE WHEN c.IsInConstraint = 1 AND c.ConstraintTypeName LIKE 'АРЕСТ%' THEN 1 ELSE 0 END) AS IsArrested FROM vwCar c(NOLOCK)) AS c  
JOIN 
    MarkSet m(NOLOCK) ON m.Id = c.Mark_Id
JOIN 
    vwMarkGroup mg(NOLOCK) ON mg.CarName_Id = m.CarName_Id
WHERE 
    c.IsArchive = 0 " + markGroupWhere + inspectorateWhere, markGroup_Id, inspectorate_id, year - 10).ToList();
                }
                //иначе из таблицы истории statactionarycarhistory
                else
                {
                    // Placeholders: {2} is the year, {3} is the year minus ten, and {4} is the
                    // year's last day passed to fnGetCar. A checkup counts only if CheckupResultId
                    // is 1 and its date falls in that year.
                    return _unitOfWork.ExecuteQuery<R02DashboardCarStatisticByYear>(
                    @"SELECT 
    COUNT(*) AS RegisteredCount,
    SUM(CASE WHEN c.CheckupResultId = 1 AND YEAR(c.CheckupDate) = {2} THEN 1 ELSE 0 END) AS CheckupFromRegisteredCount,
    SUM(CASE WHEN c.IsArrested = 1 THEN 1 ELSE 0 END) AS ArrestedFromRegisteredCount,
    SUM(CASE WHEN(c.CheckupResultId = 1 AND YEAR(c.CheckupDate) = {2}) AND NOT(c.IsArrested = 1) THEN 1 ELSE 0 END) InExploitationCount, 
    SUM(CASE WHEN c.IssueYear < {3} THEN 1 ELSE 0 END) AS Older10YearsCount, 
    SUM(EnginePowerLS) AS EnginePowerLSTotal, 
    SUM(CASE WHEN c.CheckupResultId = 1 AND YEAR(c.CheckupDate) = {2} THEN EnginePowerLS ELSE 0 END) AS CheckupFromRegisteredEnginePowerLS, 
    SUM(CASE WHEN c.IsArrested = 1 THEN EnginePowerLS ELSE 0 END) AS ArrestedFromRegisteredEnginePowerLS,
    SUM(CASE WHEN(c.CheckupResultId = 1 AND YEAR(c.CheckupDate) = {2}) AND NOT(c.IsArrested = 1) THEN EnginePowerLS ELSE 0 END) InExploitationEnginePowerLS
FROM (select *, (CASE WHEN IsInConstraint = 1 AND ConstraintTypeName LIKE 'АРЕСТ%' THEN 1 ELSE 0 END) AS IsArrested FROM dbo.fnGetCar(NULL, {4}, 0, 0)) AS c 
JOIN 
    MarkSet m(NOLOCK) ON m.Id = c.Mark_Id
JOIN 
    vwMarkGroup mg(NOLOCK) ON mg.CarName_Id = m.CarName_Id
WHERE 
    c.IsArchive = 0 " + markGroupWhere + inspectorateWhere, markGroup_Id, inspectorate_id, year, year - 10, new DateTime(year,12,31)).ToList();
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }
    }

}
