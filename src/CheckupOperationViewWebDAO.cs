/*
 * Fetches the checkup operations that belong to one vehicle for a web grid. Rows are matched in
 * SQL by car id, by registration plate, or by work number and person number, and are then filtered
 * and sorted in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Класс, содержащий методы для работы с БД операций
    /// </summary>
    public class CheckupOperationViewWebDAO: CheckupOperationViewDAO
    {
        /// <summary>Создает экземпляр класса</summary>
        /// <param name="context"></param>
        public CheckupOperationViewWebDAO(UnitOfWorkBase context) : base(context) { }

        /// <summary>
        /// Получение операций осмотра машины по Id или по ГРЗ.
        /// </summary>
        /// <param name="car_Id">Id машины.</param>
        /// <param name="grz">ГРЗ.</param>
        /// <param name="workNumber">Заводской номер.</param>
        /// <param name="personNumber">Номер владельца.</param>
        /// <param name="registrationDate">Дата регистрации.</param>
        /// <param name="deregistrationDate">Дата снятия с учета.</param>
        /// <param name="sort">Строка сортировки.</param>
        /// <param name="defaultSort">Сортировка по умолчанию.</param>
        /// <param name="searchDictionary">Строка поиска для фильтра вида Colonka=0350 AND Colonka2 LIKE 4333.</param>
        /// <param name="searchTypeDictionary">Маска поиска для фильтра как Колонка - Тип Поиска как [NumberColumn]->[LikeType].</param>
        /// <returns>Список операций осмотра.</returns>
        public List<CheckupOperationView> GetByCarIdOrGRZ(long car_Id, string grz, string workNumber, long? personNumber, DateTime? registrationDate, DateTime? deregistrationDate, string sort, string defaultSort, Dictionary<string, SearchItem> searchDictionary, Dictionary<string, string> searchTypeDictionary)
        {
            // Both dates pass through StartOfDay. The query compares OperationDate >= @p4 and
            // OperationDate < @p5, so the lower bound is inclusive and the upper one exclusive.
            registrationDate = registrationDate.StartOfDay();
            deregistrationDate = deregistrationDate.StartOfDay();
            // @p0 to @p5 bind by position to car_Id, grz, workNumber, personNumber,
            // registrationDate and deregistrationDate. A row matches if it has this Car_Id and
            // falls on or after registration. It also matches if it has no Car_Id, has the given
            // plate and falls between the two dates, or if it has no plate, has the given work and
            // person numbers and falls before deregistration, with no lower bound. A null
            // deregistrationDate lifts the upper bound, while a null registrationDate leaves only
            // the third case able to match. NumberOfAct is aliased as CheckupNumberOfAct for the
            // result type.
            return this._unitOfWork.ExecuteQuery<CheckupOperationView>(@"SELECT Id, Operation_Id, Inspectorate_Id, SpecialDocumentSerie, OperationTypeName,
                SpecialDocumentNumber, ActSerieNumber, OperationDate, NextCheckupDate, Note, Car_Id,IsCheckupForOtherInsp, IsTempRegistration, SpecialMarks, ResultName,CheckupResultId,InspectorName, CheckupPerformedInspectorName,InspectorateCode,TempRegistration_Id,NumberOfAct AS CheckupNumberOfAct 
                FROM " + viewName + @" WHERE ((Car_Id IS NOT NULL AND Car_Id = @p0) AND OperationDate >= @p4) OR ((Car_Id IS NULL AND grz = @p1) AND OperationDate >= @p4 AND (@p5 IS NULL OR OperationDate < @p5)) OR ((Grz IS NULL AND WorkNumber = @p2 AND PersonNumber = @p3) AND (@p5 IS NULL OR OperationDate < @p5)) ORDER BY " + orderBy, new object[] { car_Id, grz, workNumber, personNumber, registrationDate, deregistrationDate }).ToList().WhereDynamic(searchDictionary, searchTypeDictionary).OrderDynamic(sort, defaultSort).ToList();
        }
    }
}
