using System;
using System.Collections.Generic;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration.Interface
{
    /// <summary>
    /// Register DAO over the car view, with the lookups used for search, journals, notifications
    /// and online services.
    /// </summary>
    public interface ICarViewDAO : IAbstractRegisterDAO<CarView>
    {
        /// <summary>
        /// Выборка по ИНН справочника ТС
        /// </summary>
        /// <param name="inn">ИНН</param>
        List<CarViewForSearch> GetByInn(string inn, bool withArchive = false);

        /// <summary>
        /// Метод проверки на наличие активного ПСМ у machanicalTC
        /// </summary>
        /// <param name="id">ИД</param>
        CarView CheckActivePsm(long id);

        /// <summary>
        /// Получение машины для печати
        /// </summary>
        /// <param name="id">ID машины</param>
        CarView GetByCarId(long id);

        /// <summary>
        /// Returns the list of cars for an inspectorate. It differs from the string overload, which
        /// returns a single car.
        /// </summary>
        List<CarView> GetByGRZ(Inspectorate inspectorate);

        /// <summary>
        /// Метод выборки по ГРЗ
        /// </summary>
        /// <param name="IssuedGrz">ГРЗ</param>
        CarView GetByGRZ(string IssuedGrz);

        /// <summary>
        /// Метод выборки по ГРЗ
        /// </summary>
        /// <param name="IssuedGrz">ГРЗ</param>
        CarView GetByGRZOnRegistration(string IssuedGrz, out string message);

        /// <summary>
        /// Выборка по ФИО и Дате рождения справочника ТС
        /// </summary>
        /// <param name="surname">Фамилия</param>
        /// <param name="firstname">Имя</param>
        /// <param name="middlename">Отчество</param>
        /// <param name="birthdate">Дата рождения</param>
        List<CarViewForSearch> GetByFIOAndBirthDate(string surname, string firstname, string middlename, DateTime birthdate, bool withArchive = false);

        /// <summary>
        /// Выборка по ФИО и Дате рождения справочника ТС
        /// </summary>
        /// <param name="surname">Фамилия</param>
        /// <param name="firstname">Имя</param>
        /// <param name="middlename">Отчество</param>
        /// <param name="birthdate">Дата рождения</param>
        List<CarViewForSearch> GetByFIOAndBirthDate(string surname, string firstname, string middlename, DateTime birthdate, DateTime informationDate);

        /// <summary>
        /// Метод выборки транспортных средств по номеру владельца (только по активным регистрациям)
        /// </summary>
        List<CarView> GetByPersonNumber(Inspectorate inspectorate, long number, DateTime? endDate, bool onlyNotArchiveCars = false, DateTime? startDate = null);

        /// <summary>
        /// Получение машины по ПСМ
        /// </summary>
        /// <param name="currentPsm">ПСМ</param>
        CarView GetByPsm(string currentPsm);

        /// <summary>
        /// Получение машины по ПСМ
        /// </summary>
        /// <param name="currentPsm">ПСМ</param>
        CarView GetByPsmOnArchive(string currentPsm);
        /// <summary>
        /// Returns every car on the register that matches the PSM, not just one.
        /// </summary>
        List<CarView> GetByPsmOnRegistration(string currentPsm);
        /// <summary>
        /// Returns the query text behind GetByPsmOnRegistration rather than running it.
        /// </summary>
        string GetByPsmOnRegistrationQuery(string currentPsm);

        /// <summary>
        /// Получение списка машин по ПСМ
        /// </summary>
        /// <param name="currentPsm">ПСМ</param>
        List<CarView> GetListByPsm(string currentPsm);

        /// <summary>
        /// Looks up a car by registration certificate series and number passed as one string.
        /// </summary>
        CarView GetBySvr(string serieNumber);
        /// <summary>
        /// Same lookup as GetBySvr, limited to cars currently on the register.
        /// </summary>
        CarView GetBySvrOnRegistration(string serieNumber);

        /// <summary>
        /// Метод выборки транспортных средств по номеру кузова
        /// </summary>
        /// <param name="workNumber">Номер кузова</param>
        CarView GetByWorkNumber(string workNumber, out string message);

        /// <summary>
        /// Метод выборки по номеру шасси, номеру СВР и фильтр ввида регистрации(временной/постоянной)
        /// </summary>
        List<CarView> GetCarByWorkNumberAndSvr(long operationType, string workNumber, string certificateSeries, string certificateNumber, DateTime? inspectionDate = null, bool isShortFound = false);
        /// <summary>
        /// Returns cars for the external export, starting from the given date.
        /// </summary>
        List<CarViewForEisOati> GetCarsForEisOati(DateTime fromDate);
        /// <summary>
        /// Returns the special production data for a car given its view row.
        /// </summary>
        CarSpecialProduction GetCarSpecialProduction(CarView carView);
        /// <summary>
        /// Same as the overload above, but takes an id.
        /// </summary>
        CarSpecialProduction GetCarSpecialProduction(long id);
        /// <summary>
        /// Получение списка транспортных средств на основе заполненных данных по владельцу операции и временному интервалу
        /// </summary>
        /// <param name="personNumber">Владелец операции</param>
        /// <param name="dateTimeFrom">Начало временного интервала</param>
        /// <param name="dateTimeTo">Конец временного интервала</param>
        List<CarView> GetCarsWithOperations(long? personNumber, DateTime? dateTimeFrom, DateTime? dateTimeTo);
        /// <summary>
        /// Returns the query text for GetCarsWithOperations with the same filters.
        /// </summary>
        string GetCarsWithOperationsQuery(long? personNumber, DateTime? dateTimeFrom, DateTime? dateTimeTo);
        /// <summary>
        /// Returns the list of color names offered to the city online portal.
        /// </summary>
        List<string> GetColorsForMpgu();
        /// <summary>
        /// Список данных для ГЭПС ГАИ (по истечению скидки) 
        /// </summary>
        List<CarView> GetForGEPSCheckupExpiredNotification();
        /// <summary>
        /// Список данных для ГЭПС ГАИ (внеочередного ТО) 
        /// </summary>
        List<CarView> GetForGEPSCheckupNotification();
        /// <summary>
        /// Список данных для ГЭПС ГАИ (внеочередного ТО) 
        /// </summary>
        List<CarView> GetForGEPSCheckupNotificationByDays(int fromDays, int toDays);
        /// <summary>
        /// Получение справочника Журнала регистрации(учета) ТС
        /// </summary>
        List<CarView> GetForJournal(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate, bool showChanges, bool onlyGrzChange, bool registeredUniversal, bool operationInspectorate);
        /// <summary>
        /// Paged journal query. The total before paging is returned through count.
        /// </summary>
        List<CarView> GetForJournalWithPaging(long? inspectorateId, DateTime? startDate, DateTime? endDate, bool showChanges, bool onlyGrzChange, int start, int limit, string sort, string search, out int count);
        /// <summary>
        /// Searches by person name, birth date or INN, narrowed to the given plate list.
        /// </summary>
        List<CarViewForSearch> GetForMobileApiByPersonGrzList(string personName, DateTime? birthDate, string inn, List<string> grzList);

        /// <summary>
        /// Получение справочника украденных и выданных ТС
        /// </summary>
        List<CarView> GetStealingRegisterCar();

        /// <summary>
        /// Получение справочника украденных и выданных ТС и машин с потерянными ПСМ/СВР
        /// </summary>
        List<CarView> GetStealingRegisterDiscardPsmSvrCar();

        /// <summary>
        /// Получение справочника ТС
        /// </summary>
        List<CarView> GetWithPaging(long? inspectorate_Id, DateTime? reportDate, string markName, List<long> personGroupList, List<long> activityTypeList, int selectType, DateTime? registrationDateFrom, DateTime? registrationDateTo, DateTime? deregistrationDateFrom, DateTime? deregistrationDateTo, DateTime? svrDateFrom, DateTime? svrDateTo, DateTime? checkupDateFrom, DateTime? checkupDateTo, string grz, string svr, string psm, string color, string engineModel, string VIN, string engineNumber, string workNumber, string transmissionNumber, string mainAxleNumber, string personName, string personNumber, string inn, string ogrn, int? enginePowerFrom, int? enginePowerTo, int? issueYearFrom, int? issueYearTo, int start, int limit, string sort, out int count, string kpp, string okatoCode, int selectTop = 1000000);

        /// <summary>
        /// Looks up a car as of a date, with the plate split into series, number and region.
        /// </summary>
        CarView GetCarViewByGrzAndDate(DateTime date, string seriaGrz, int numberGrz, int regionGrz);
        /// <summary>
        /// Returns the car view for this id as it stood on the given date.
        /// </summary>
        CarView GetByIdAndDate(long id, DateTime date);
        /// <summary>
        /// Получение справочника ТС
        /// </summary>
        List<CarView> Get(long? inspectorate_Id, DateTime? reportDate, string markName, List<long> markList, List<long> personList, List<long> actionTypeList, List<long> personGroupList, int selectType, DateTime? registrationDateFrom, DateTime? registrationDateTo, DateTime? deregistrationDateFrom, DateTime? deregistrationDateTo, DateTime? svrDateFrom, DateTime? svrDateTo, DateTime? checkupDateFrom, DateTime? checkupDateTo, string grz, string svr, string psm, string color, string engineModel, string VIN, string engineNumber, string workNumber, string transmissionNumber, string mainAxleNumber, string personName, string personNumber, string inn, string ogrn, int? enginePowerFrom, int? enginePowerTo, int? issueYearFrom, int? issueYearTo, bool loadFullArchive, string kpp, string okatoCode, string district, DateTime? searchOnDate = null, int selectTop = 1000000);
        /// <summary>
        /// Reports whether a car view row with this id exists.
        /// </summary>
        bool Exists(long id);
        /// <summary>
        /// Selects cars for an inspectorate within a date range; findInAllAreas widens the search
        /// beyond that inspectorate.
        /// </summary>
        List<CarView> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate, Boolean onlyNotArchive, bool findInAllAreas);
        /// <summary>
        /// Selects cars by owner number. The selectTop default of -1 is passed to the
        /// implementation as is.
        /// </summary>
        List<CarView> Get(long personNumber, bool isArchive, long? inspectorate_Id = null, int selectTop = -1);
        /// <summary>
        /// Same as the overload above, additionally filtered by plate.
        /// </summary>
        List<CarView> Get(long personNumber, bool isArchive, string GRZ, long? inspectorate_Id = null, int selectTop = -1);
    }
}
