/*
 * Reads vehicle registration data (CarView and related search models) from database views and
 * table functions through the shared unit of work, and returns single rows or lists to the
 * registration layer. Most methods build SQL text with numbered {n} placeholders and pass the
 * values by position to ExecuteQuery, so each placeholder index must match its argument's position
 * in the call. Some methods expose the same text through BuildQueryString so other code can reuse
 * it or run it later. Date bounds are first widened to day edges with DateHelper. Paged methods
 * run one inner query twice, once inside COUNT(*) for the total and once inside the GetPaging
 * row_number window.
 */
using IS.DaldeNia.Platform.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.DAL.Registration.Interface;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Представление ТС
    /// </summary>
    public class CarViewDAO : AbstractRegisterDAO<CarView>, ICarViewDAO
    {
        /// <summary>
        /// Passes the unit of work to the base class. Every instance query here runs through
        /// _unitOfWork, except the two stealing-register methods, which open their own UnitOfWork.
        /// </summary>
        public CarViewDAO(UnitOfWorkBase context)
            : base(context)
        { }

        protected string errorMassage { get { return "Ошибка получения данных по ТС:"; } }

        /// <summary>
        /// Looks up one vehicle row by its view Id in two steps. It first queries
        /// fnGetCarNow(NULL), and only if that finds nothing does it query fnGetCarNow2(NULL). Both
        /// are ordered by the orderBy column.
        /// </summary>
        public override CarView GetById(long id)
        {
            try
            {
                // SingleOrDefault gives null when no row has this Id and throws when more than one
                // does. Only the null case falls through to the second function.
                var result = _unitOfWork.ExecuteQuery<CarView>(string.Concat("SELECT * FROM fnGetCarNow(NULL) WHERE Id = {0} ORDER BY ",orderBy), id).SingleOrDefault();
                // A hit here returns at once, so fnGetCarNow2 is queried only when fnGetCarNow has
                // no row for the Id.
                if (result != null)
                    return result;

                //Если ничего не получили то запрашиваем без даты.
                result = _unitOfWork.ExecuteQuery<CarView>(string.Concat("SELECT * FROM fnGetCarNow2(NULL) WHERE Id = {0} ORDER BY ", orderBy), id).Single();

                // The fallback uses Single, so reaching this line means exactly one row was found.
                // If no row or several rows are found, Single throws and the catch below handles
                // it.
                return result;
            }
            catch (Exception e)
            {
                // Any failure from either query, including Single finding no row, is rethrown as a
                // plain Exception whose text is the prefix plus the full message from
                // ExceptionHelper. The original exception is not attached as the inner exception.
                throw new Exception("Произошла ошибка в методе GetById." + ExceptionHelper.GetFullMessage(e));
            }
        }

        /// <summary>
        /// The register label that the large search method writes to the select log through
        /// LogSelectDAO.WriteLog.
        /// </summary>
        protected override string registerName
        {
            get { return LogReportConsts.RegisterCar; }
        }

        /// <summary>
        /// The view name that Get(long personNumber) splices into its FROM clause.
        /// </summary>
        protected override string viewName
        {
            get { return "vwCar"; }
        }

        /// <summary>
        /// A column name spliced as raw text into the ORDER BY of GetById and Get(long
        /// personNumber). It must exist in vwCar and in both fnGetCarNow functions.
        /// </summary>
        protected override string orderBy
        {
            get { return "RegistrationDate"; }
        }

        #region ICarDAO Members

        /// <summary>
        /// A null inspectorate returns every row of vwGetByGRZ. Otherwise rows are filtered by the
        /// inspectorate's Id, not by its Code.
        /// </summary>
        public List<CarView> GetByGRZ(Inspectorate inspectorate)
        {
            if (inspectorate == null)
                return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwGetByGRZ").ToList();
            else
                return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwGetByGRZ WHERE Inspectorate_Id = {0} ", inspectorate.Id).ToList();
        }

        /// <summary>
        /// Получить автомобиль с истекающим сроком регистрации, этот список будут присылать в РЭО
        /// </summary>
        /// <param name="regEndDateCeil">Верхняя граница исекающего срока регистрации</param>
        /// <param name="isArchived">Признак архивности</param>
        /// <returns></returns>
        public List<CarView> GetByRegistrationEndDate(DateTime regEndDateCeil, bool isArchived = false)
        {
            // regEndDateCeil.Date drops the time of day, so a value at 15:30 compares as midnight
            // of that day and registrations ending later that same day are left out. With the
            // default isArchived false, only non-archived cars are returned.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE RegistrationEndDate <= {0} AND IsArchive = {1}", regEndDateCeil.Date, isArchived).ToList();
        }

        public bool Exists(long id)
        {
            // Matches the view's row id, not Car_Id. Returns true when at least one vwCar row has
            // that id.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE id = {0}", id).Any();
        }

        /// <summary>
        /// Отдает автомобиль на диапазоне
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CarView GetByCarId(long id)
        {
            // Several view rows can share one Car_Id. There is no ORDER BY, so which of them
            // FirstOrDefault returns depends on the order the database yields. Returns null when
            // none match.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE Car_Id = {0}", id).FirstOrDefault();
        }

        /// <summary>
        /// Проверка на наличие активного psm
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CarView CheckActivePsm(long id)
        {
            // Reads vwCarActual rather than vwCar. A non-null result means the view holds a row
            // for this Car_Id, and null means it holds none.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCarActual WHERE Car_Id = {0}", id).FirstOrDefault();
        }

        /// <summary>
        /// Получаем документы спецпроизводства по автомобилю
        /// </summary>
        /// <param name="id">ИД автомобиля</param>
        /// <returns>Документы спецпроизводства автомобиля</returns>
        public CarSpecialProduction GetCarSpecialProduction(long id)
        {
            // A missing car gives a null view here, and the overload below turns that into a null
            // result without querying operations.
            var carView = GetByCarId(id); //Версия автомобиля
            return GetCarSpecialProduction(carView);
        }

        /// <summary>
        /// Получаем документы спецпроизводства по автомобилю
        /// </summary>
        /// <param name="carView">Версия автомобиля</param>
        /// <returns>Документы спецпроизводства автомобиля</returns>
        public CarSpecialProduction GetCarSpecialProduction(CarView carView)
        {
            //если данных нет - отдаем null
            if (carView == null)
                return null;

            // The operation DAO shares this unit of work. carView.Car_Id.Value throws
            // InvalidOperationException when the view row has no Car_Id. For each of GRZ, PSM and
            // SVR, GetOperationDocument takes the last operation that has a document with the same
            // Serie and Number. It then returns that operation's first document of the requested
            // type.
            CarOperationDAO CarOperationDao = new CarOperationDAO(_unitOfWork);
            //Все операции автомобиля
            var operations = CarOperationDao.GetCarOperations(carView.Car_Id.Value);
            //берем док-ты спецпроизводства
            var carSpecialProduction = new CarSpecialProduction()
            {
                //для ГРЗ берем последнюю из списка операций, где используется гос. номер
                Grz = GetOperationDocument(operations, carView.GrzSerie, carView.GrzNumber, PlatformSpecialDocumentTypeConsts.Grz),
                //для ПСМ берем последнюю из списка операций, где используется ПСМ
                Psm = GetOperationDocument(operations, carView.PsmSerie, carView.PsmNumber, PlatformSpecialDocumentTypeConsts.Psm),
                //для СВР берем последнюю из списка операций, где используется СВР
                Svr = GetOperationDocument(operations, carView.SvrSerie, carView.SvrNumber, PlatformSpecialDocumentTypeConsts.Svr)
            };
            // Each of Grz, Psm and Svr can be null on its own: it is null when no operation holds
            // a document with that serie and number, or when the matching operation has no
            // document of that type.
            return carSpecialProduction;
        }

        //Получение документа спецпроизводства по операциям
        private OperationSpecialDocument GetOperationDocument(List<Operation> operations, string serie, int? number, long documentType)
        {
            //берем последнюю операцию, где участвует документ
            var operation = operations.LastOrDefault(x => x.OperationSpecialDocument.FirstOrDefault(z => (z.SpecialDocument.Serie.Equals(serie) && z.SpecialDocument.Number == number)) != null);
            //если ничего нет - возвращаем null
            if (operation == null)
                return null;
            //берем док-т определенный тип
            return operation.OperationSpecialDocument.FirstOrDefault(x => x.SpecialDocumentType_Id == documentType);
        }

        /// <summary>
        /// Получить handle по текущему ГРЗ
        /// </summary>
        /// <param name="IssuedGrz"></param>
        /// <returns></returns>
        public CarView GetByGRZ(string IssuedGrz)
        {
            // TOP(1) with ORDER BY RegistrationDate DESC returns only the most recently registered
            // row for the GRZ, archived or not. Because at most one row comes back,
            // SingleOrDefault never throws for duplicates here.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP(1) * FROM vwCar WHERE IssuedGrz = {0} ORDER BY RegistrationDate DESC", IssuedGrz).SingleOrDefault();
        }

        /// <summary>
        /// Получить handle по текущему ГРЗ и реквизитам организации.
        /// </summary>
        /// <param name="IssuedGrz"></param>
        /// <returns></returns>
        public CarView GetByGRZAndJuridical(string IssuedGrz, string inn, string kpp)
        {
            // Same newest-row rule as the GRZ lookup, but the owner's INN and KPP must also match
            // exactly.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP(1) * FROM vwCar WHERE IssuedGrz = {0} AND INN = {1} AND KPP = {2} ORDER BY RegistrationDate DESC", IssuedGrz, inn, kpp).SingleOrDefault();
        }

        /// <summary>
        /// Получить handle по текущему ГРЗ и реквизитами физ. лица.
        /// </summary>
        /// <param name="IssuedGrz">Гос. регистрационный знак.</param>
        /// <param name="IdentityDocumentType_Id">Код типа удостоверяющего документа.</param>
        /// <param name="documentNumber">Серия/номер удостоверяющего документа.</param>
        /// <returns></returns>
        public CarView GetByGRZAndPhysical(string IssuedGrz, long IdentityDocumentType_Id, string documentNumber)
        {
            // Only non-archived rows are considered. Spaces are stripped from the stored identity
            // document number before comparing, so documentNumber must be passed without spaces.
            // TOP(1) has no ORDER BY, so when several rows match, the row returned is not fixed.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP(1) * FROM vwCar c JOIN PersonSet_PhysicalPerson ph ON ph.Id = c.Person_Id WHERE c.IsArchive = 0 AND c.IssuedGrz = {0} and  ph.IdentityDocumentType_Id = {1} and REPLACE(ph.IdentityDocumentNumber, ' ', '') = {2}", IssuedGrz, IdentityDocumentType_Id, documentNumber).SingleOrDefault();
        }
        /// <summary>
        /// Получить handle по текущему ПСМ (из архивных ТС)
        /// </summary>
        /// <param name="currentPsm"></param>
        /// <returns></returns>
        public CarView GetByPsmOnArchive(string currentPsm)
        {
            // Only archived rows (IsArchive = 1) match, and the newest by RegistrationDate is
            // returned.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP(1) * FROM vwCar WHERE CurrentPsm = {0} AND IsArchive = 1 ORDER BY RegistrationDate DESC", currentPsm).SingleOrDefault();
        }

        /// <summary>
        /// Получить handle по текущему ПСМ
        /// </summary>
        /// <param name="currentPsm"></param>
        /// <returns></returns>
        public CarView GetByPsm(string currentPsm)
        {
            // Ignores the archive flag, so the newest row for the PSM is returned whether it is
            // registered or archived.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP(1) * FROM vwCar WHERE CurrentPsm = {0} ORDER BY RegistrationDate DESC", currentPsm).SingleOrDefault();
        }

        /// <summary>
        /// Сформировать запрос получения автомобиля на регистрации по текущему ПСМ
        /// </summary>
        /// <param name="currentPsm"></param>
        /// <returns></returns>
        public string GetByPsmOnRegistrationQuery(string currentPsm)
        {
            // Returns finished SQL text with currentPsm already inserted by BuildQueryString,
            // limited to non-archived rows and ordered newest first.
            return _unitOfWork.BuildQueryString("SELECT * FROM vwCar WHERE CurrentPsm = {0} AND IsArchive=0 ORDER BY RegistrationDate DESC", currentPsm);
        }

        /// <summary>
        /// Получить handle на регистрации по текущему ПСМ
        /// </summary>
        /// <param name="currentPsm"></param>
        /// <returns></returns>
        public List<CarView> GetByPsmOnRegistration(string currentPsm)
        {
            // The text from GetByPsmOnRegistrationQuery already carries its value, so ExecuteQuery
            // gets null instead of a parameter list. All matching non-archived rows are returned.
            return _unitOfWork.ExecuteQuery<CarView>(GetByPsmOnRegistrationQuery(currentPsm), null).ToList();
        }

        /// <summary>
        /// Получить handle по текущему ПСМ
        /// </summary>
        /// <param name="currentPsm"></param>
        /// <returns></returns>
        public List<CarView> GetListByPsm(string currentPsm)
        {
            // Returns every row for the PSM, archived included, newest first. This differs from
            // GetByPsm, which keeps only the top one.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE CurrentPsm = {0} ORDER BY RegistrationDate DESC", currentPsm).ToList();
        }

        /// <summary>
        /// Получить handle по СВР
        /// </summary>
        /// <param name="serieNumber"></param>
        /// <returns></returns>
        public CarView GetBySvr(string serieNumber)
        {
            // Placeholder {0} appears twice, so one serieNumber is matched against both the issued
            // and the discarded SVR columns. The newest match of either kind is returned.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP(1) * FROM vwCar WHERE IssuedSvr = {0} OR DiscardSvr = {0} ORDER BY RegistrationDate DESC", serieNumber).SingleOrDefault();
        }

        /// <summary>
        /// Получить handle установленный на учете, по СВР
        /// </summary>
        /// <param name="serieNumber"></param>
        /// <returns></returns>
        public CarView GetBySvrOnRegistration(string serieNumber)
        {
            // The same SVR match, limited to non-archived rows. The parentheses keep the OR from
            // bypassing the IsArchive filter.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP(1) * FROM vwCar WHERE (IssuedSvr = {0} OR DiscardSvr = {0}) AND IsArchive=0  ORDER BY RegistrationDate DESC", serieNumber).SingleOrDefault();
        }

        /// <summary>
        /// Получить handle по текущему ГРЗ
        /// </summary>
        /// <param name="IssuedGrz">ГРЗ</param>
        /// <param name="message">Сообщение, которое необходимо вывести пользователю в случае, если возвращается несколько записей</param>
        /// <returns></returns>
        public CarView GetByGRZOnRegistration(string IssuedGrz, out string message)
        {
            // The message stays empty unless more than one non-archived row shares the GRZ.
            message = string.Empty;
            var carViews = _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE IssuedGrz = {0} AND IsArchive=0 ORDER BY RegistrationDate DESC", IssuedGrz).ToList();
            // With several matches the method does not fail. It builds a notice for the user and
            // still returns the newest row.
            if (carViews.Count > 1)
            {
                var stringBuilder = new StringBuilder(string.Format("По данному ГРЗ найдено {0} ТС:\r\n", carViews.Count));
                for (int i = 0; i < carViews.Count; i++)
                {
                    // The line number is i + 1, so the list the user sees starts at 1 and follows
                    // the newest-first order of the query.
                    stringBuilder.AppendLine(string.Format("{0}. ГРЗ: {1}; Марка: {2}; Наименование: {3}; Номер: {4};", i + 1, carViews[i].GrzSerieNumber, carViews[i].Mark, carViews[i].CarName, carViews[i].Number));
                }
                stringBuilder.AppendLine("Для дальнейшей работы будут использованы данные из первой записи.");
                message = stringBuilder.ToString();
            }
            // Returns null when nothing matched. Otherwise it returns the first row in
            // RegistrationDate DESC order, which is the row the notice says will be used.
            return carViews.FirstOrDefault();
        }
        /// <summary>
        /// Возвращает данные по ТС с учетом архива  по заводскому номеру ТС
        /// </summary>
        /// <param name="workNumber">Заводской номер для поиска</param>
        /// <param name="message">Сообщение об ошибке</param>
        /// <returns>Представление по ТС</returns>
        public CarView GetByWorkNumber(string workNumber, out string message)
        {
            // The message stays empty when at most one row matches.
            message = string.Empty;
            // Unlike the GRZ variant, this searches only archived rows (IsArchive = 1), newest
            // first.
            var carViews = _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE WorkNumber = {0} AND IsArchive = 1 ORDER BY RegistrationDate DESC", workNumber).ToList();
            if (carViews.Count > 1)
            {
                // Same notice layout as the GRZ case, but each line shows WorkNumberText instead
                // of the GRZ.
                var stringBuilder = new StringBuilder(string.Format("По данному данному заводскому номеру найдено {0} ТС:\r\n", carViews.Count));
                for (int i = 0; i < carViews.Count; i++)
                {
                    stringBuilder.AppendLine(string.Format("{0}. Заводской номер: {1}; Марка: {2}; Наименование: {3}; Номер: {4};", i + 1, carViews[i].WorkNumberText, carViews[i].Mark, carViews[i].CarName, carViews[i].Number));
                }
                stringBuilder.AppendLine("Для дальнейшей работы будут использованы данные из первой записи.");
                message = stringBuilder.ToString();
            }
            // Returns null when no archived row has the work number, and otherwise the newest one.
            return carViews.FirstOrDefault();
        }

        /// <summary>
        /// Cars of the person with this number.
        /// </summary>
        public List<CarView> Get(long personNumber)
        {
            // viewName and orderBy are inserted as plain text and only personNumber is a
            // parameter. Archived and non-archived rows are both returned.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM " + viewName + " WHERE PersonNumber = {0} ORDER BY " + orderBy, personNumber).ToList();
        }

        /// <summary>
        /// A selectTop below 1 means no row limit. The -1 default and 0 both give the unlimited
        /// query.
        /// </summary>
        public List<CarView> Get(long personNumber, bool isArchive, long? inspectorate_Id = null, int selectTop = -1)
        {
            if (selectTop < 1)
            {
                // {2} appears twice, so a null inspectorate_Id makes the condition true and
                // removes the inspectorate filter.
                return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE PersonNumber = {0} AND IsArchive = {1} AND ({2} IS NULL OR Inspectorate_Id = {2})", personNumber, isArchive, inspectorate_Id).ToList();
            }
            else
            {
                // selectTop is written into the text as a literal TOP n, yet it is still passed as
                // argument 0. That shifts personNumber to {1}, isArchive to {2} and
                // inspectorate_Id to {3}. Example: selectTop 5 gives "SELECT TOP 5 * ..." with {0}
                // unused.
                return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP " + selectTop.ToString() + " * FROM vwCar WHERE PersonNumber = {1} AND IsArchive = {2} AND ({3} IS NULL OR Inspectorate_Id = {3})", selectTop, personNumber, isArchive, inspectorate_Id).ToList();
            }
        }

        /// <summary>
        /// Same as the overload above, with an extra exact match on IssuedGrz.
        /// </summary>
        public List<CarView> Get(long personNumber, bool isArchive, string GRZ, long? inspectorate_Id = null, int selectTop = -1)
        {
            if (selectTop < 1)
            {
                // In this branch the argument list still carries selectTop at index 2, which the
                // text doesn't use. That keeps GRZ at {3} and inspectorate_Id at {4}, the same
                // indexes as the limited branch.
                return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE PersonNumber = {0} AND IsArchive = {1} AND IssuedGrz = {3} AND ({4} IS NULL OR Inspectorate_Id = {4})", personNumber, isArchive, selectTop, GRZ, inspectorate_Id).ToList();
            }
            else
            {
                // The TOP n literal comes from selectTop, and the placeholder layout is the same
                // as the unlimited branch above.
                return _unitOfWork.ExecuteQuery<CarView>("SELECT TOP " + selectTop.ToString() + " * FROM vwCar WHERE PersonNumber = {1} AND IsArchive = {2} AND IssuedGrz = {3} AND ({4} IS NULL OR Inspectorate_Id = {4})", selectTop, personNumber, isArchive, GRZ, inspectorate_Id).ToList();
            }
        }


        /// <summary>
        /// Reads the current state from fnGetCarNow, ordered by registration date then GRZ.
        /// findInAllAreas removes the inspectorate filter, and onlyNotArchive adds IsArchive=0.
        /// </summary>
        public List<CarView> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate, bool onlyNotArchive, bool findInAllAreas)
        {
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);
            string queryEnd = "";
            // There are four possible WHERE endings. With findInAllAreas, {0} is not in the filter
            // and the argument passed below is always null.
            if (findInAllAreas)
                queryEnd = onlyNotArchive ? " WHERE IsArchive=0 " : " ";
            else
                queryEnd = onlyNotArchive ? " WHERE IsArchive=0 AND Inspectorate_Id = {0} " : " WHERE Inspectorate_Id = {0} ";
            // The same {0} feeds the function argument and, when present, the Inspectorate_Id
            // filter. It is the inspectorate Id only when an inspectorate is given, findInAllAreas
            // is false and the inspectorate Code is not 0; in every other case it is null.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM fnGetCarNow({0}) " + queryEnd + " ORDER BY RegistrationDate, IssuedGrz",
                (inspectorate != null && !findInAllAreas) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null).ToList();
        }

        /// <summary>
        /// Reads fnGetCar as of the end of endDate, with the inspectorate Id as the first argument.
        /// A null inspectorate drops the WHERE and returns rows for all inspectorates.
        /// </summary>
        public override List<CarView> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate)
        {
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);
            //формируем запрос с проверкой, что инспекция указана
            if (inspectorate != null)
            {
                // An inspectorate whose Code is 0 passes null as {0}, to the function and to the
                // Inspectorate_Id comparison alike.
                return _unitOfWork.ExecuteQuery<CarView>(
                "SELECT * FROM fnGetCar({0}, {1},DEFAULT, DEFAULT) " +
                "WHERE Inspectorate_Id = {0} " +
                "ORDER BY RegistrationDate, IssuedGrz",
                 ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate).ToList();
            }
            else
            {
                // Reached only with a null inspectorate, so the first argument always evaluates to
                // null here.
                return _unitOfWork.ExecuteQuery<CarView>(
                "SELECT * FROM fnGetCar({0}, {1},DEFAULT, DEFAULT) " +
                "ORDER BY RegistrationDate, IssuedGrz",
                ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate).ToList();
            }
        }

        /// <summary>
        /// Получить данные для журнала операций
        /// </summary>
        /// <param name="inspectorate"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<CarView> GetForJournal(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate, bool showChanges, bool onlyGrzChange, bool registeredUniversal, bool operationInspectorate)
        {
            // startDate is moved to the start of its day only when it is set. Its null-ness then
            // picks the branch below.
            if (startDate.HasValue)
                startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);

            // Three flags choose the query. showChanges picks fnGetCarWithChanges over fnGetCar.
            // registeredUniversal filters on RegisteredInspectorate_Id. operationInspectorate
            // removes the Inspectorate_Id filter and is also passed as a function argument.
            if (!showChanges)
            {
                if (!registeredUniversal)
                //Старый код
                {
                    // With a start date, a row is kept when any one of RegistrationDate,
                    // DeregistrationDate or ChangeDate falls on or after it. The {2} IS NOT NULL
                    // guard is then always true.
                    if (startDate != null)
                    {
                        if (inspectorate != null)
                        {
                            // When operationInspectorate is true the WHERE starts straight with
                            // the date condition. Otherwise Inspectorate_Id = {0} AND is put
                            // before it. operationInspectorate is passed as {3}, the fourth
                            // function argument.
                            return _unitOfWork.ExecuteQuery<CarView>(
                            "SELECT * FROM fnGetCar({0}, {1}, 0, {3}) " +
                            (operationInspectorate ? " WHERE " : "WHERE Inspectorate_Id = {0} AND") +
                            " {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2}) " +
                            "ORDER BY RegistrationDate, IssuedGrz",
                            ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null), endDate, startDate, operationInspectorate).ToList();
                        }
                        else
                        {
                            // With a null inspectorate, {0} is null and no Inspectorate_Id filter
                            // is written. operationInspectorate still goes into the function call.
                            return _unitOfWork.ExecuteQuery<CarView>(
                            "SELECT * FROM fnGetCar({0}, {1}, 0, {3}) " +
                            "WHERE {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2}) " +
                            "ORDER BY RegistrationDate, IssuedGrz",
                            ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate, startDate, operationInspectorate).ToList();
                        }
                    }
                    else
                    {
                        // Without a start date the call is delegated to Get(inspectorate,
                        // startDate, endDate). The operationInspectorate flag is not passed on in
                        // that case.
                        return Get(inspectorate, startDate, endDate);
                    }
                }
                else
                {
                    if (startDate != null)
                    {
                        // This branch passes 1 and 0 as the last two fnGetCar arguments and
                        // filters on RegisteredInspectorate_Id. The date window is the same
                        // any-of-three rule as above.
                        return _unitOfWork.ExecuteQuery<CarView>(
                        "SELECT * FROM fnGetCar({0}, {1}, 1, 0) WHERE RegisteredInspectorate_Id = {0} AND {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2}) " +
                        "ORDER BY RegistrationDate, IssuedGrz", ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate, startDate).ToList();
                    }
                    else
                    {
                        // The registered filter without a date window. Only {0} and {1} are used.
                        return _unitOfWork.ExecuteQuery<CarView>(
                        "SELECT * FROM fnGetCar({0}, {1}, 1, 0) WHERE RegisteredInspectorate_Id = {0} " +
                        "ORDER BY RegistrationDate, IssuedGrz", ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate).ToList();
                    }
                }
            }
            else
            {
                // The change-history variants mirror the branches above, with fnGetCarWithChanges
                // taking onlyGrzChange and operationInspectorate as its last two arguments.
                if (!registeredUniversal)
                //Старый код
                {
                    if (startDate != null)
                    {
                        if (inspectorate != null)
                        {
                            // onlyGrzChange is {3} and operationInspectorate is {4}. The optional
                            // Inspectorate_Id prefix works as in the fnGetCar branch.
                            return _unitOfWork.ExecuteQuery<CarView>(
                            "SELECT * FROM fnGetCarWithChanges({0}, {1}, {3}, {4}) " +
                            (operationInspectorate ? " WHERE " : "WHERE Inspectorate_Id = {0} AND") +
                            " {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2}) " +
                            "ORDER BY RegistrationDate, IssuedGrz",
                            ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null), endDate, startDate, onlyGrzChange, operationInspectorate).ToList();
                        }
                        else
                        {
                            // With a null inspectorate, {0} is null and there is no inspectorate
                            // filter. The date window still applies.
                            return _unitOfWork.ExecuteQuery<CarView>(
                            "SELECT * FROM fnGetCarWithChanges({0}, {1}, {3}, {4}) " +
                            "WHERE {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2}) " +
                            "ORDER BY RegistrationDate, IssuedGrz",
                            ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate, startDate, onlyGrzChange, operationInspectorate).ToList();
                        }
                    }
                    else
                    {
                        // Without a start date the placeholders are numbered again: onlyGrzChange
                        // becomes {2} and operationInspectorate {3}.
                        if (inspectorate != null)
                        {
                            // When operationInspectorate is true there is no WHERE at all, so all
                            // rows the function returns for this end date are listed.
                            return _unitOfWork.ExecuteQuery<CarView>(
                            "SELECT * FROM fnGetCarWithChanges({0}, {1}, {2}, {3}) "
                            + (operationInspectorate ? string.Empty : "WHERE Inspectorate_Id = {0} ") +
                            " ORDER BY RegistrationDate, IssuedGrz",
                            ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null), endDate, onlyGrzChange, operationInspectorate).ToList();
                        }
                        else
                        {
                            // Reached only with a null inspectorate. It returns the function
                            // result unfiltered, ordered by registration date and GRZ.
                            return _unitOfWork.ExecuteQuery<CarView>(
                            "SELECT * FROM fnGetCarWithChanges({0}, {1}, {2}, {3}) " +
                            "ORDER BY RegistrationDate, IssuedGrz",
                            ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate, onlyGrzChange, operationInspectorate).ToList();
                        }
                    }
                }
                else
                {
                    // The registered-inspectorate form of the change history, with the same
                    // any-of-three date window.
                    if (startDate != null)
                    {
                        // startDate is {2}, onlyGrzChange {3} and operationInspectorate {4},
                        // matching the argument order below.
                        return _unitOfWork.ExecuteQuery<CarView>(
                        "SELECT * FROM fnGetCarWithChanges({0}, {1}, {3}, {4}) WHERE RegisteredInspectorate_Id = {0} AND {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2}) " +
                        "ORDER BY RegistrationDate, IssuedGrz", ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate, startDate, onlyGrzChange, operationInspectorate).ToList();
                    }
                    else
                    {
                        // Without a start date, onlyGrzChange and operationInspectorate move to
                        // {2} and {3}.
                        return _unitOfWork.ExecuteQuery<CarView>(
                        "SELECT * FROM fnGetCarWithChanges({0}, {1}, {2}, {3}) WHERE RegisteredInspectorate_Id = {0} " +
                        "ORDER BY RegistrationDate, IssuedGrz", ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null), endDate, onlyGrzChange, operationInspectorate).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Paged form of the journal. It always filters on Inspectorate_Id = {0}. count receives
        /// the total row count before paging, and start and limit choose the page.
        /// </summary>
        public List<CarView> GetForJournalWithPaging(long? inspectorateId, DateTime? startDate, DateTime? endDate, bool showChanges, bool onlyGrzChange, int start, int limit, string sort, string search, out int count)
        {
            if (startDate.HasValue)
                startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);

            // search is appended as raw SQL after the conditions, so it must begin with its own
            // logical connector such as " AND ...". An empty search adds nothing.
            if (!showChanges)
            {
                if (startDate != null)
                {
                    // The inner text is built once and reused for both the count and the page, so
                    // the two always cover the same rows.
                    var str = "SELECT * FROM fnGetCar({0}, {1}, 1, DEFAULT) WHERE Inspectorate_Id = {0} AND {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})" + search;
                    // The COUNT(*) wrapper gets the same argument list as the page query, and
                    // First takes its single value.
                    count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + str + ") t", inspectorateId, endDate, startDate).First();
                    // GetPaging wraps the same text, and the {n} placeholders inside it pass
                    // through its string.Format unchanged to ExecuteQuery.
                    return _unitOfWork.ExecuteQuery<CarView>(GetPaging(str, start, limit, sort),
                        inspectorateId, endDate, startDate).ToList();
                }
                else
                {
                    startDate = DateHelper.StartOfDay(startDate);
                    // With no start date only {0} and {1} are used, and the count and page calls
                    // pass just those two values.
                    var str = "SELECT * FROM fnGetCar({0}, {1}, 1, DEFAULT) WHERE Inspectorate_Id = {0} ";
                    // A non-blank search is put after " AND (1 = 1)", so it still has to bring its
                    // own connector.
                    if (!string.IsNullOrWhiteSpace(search))
                        str += " AND (1 = 1)" + search;
                    count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + str + ") t", inspectorateId, endDate).First();
                    return _unitOfWork.ExecuteQuery<CarView>(GetPaging(str, start, limit, sort),
                        inspectorateId, endDate).ToList();
                }
            }
            else
            {
                if (startDate != null)
                {
                    // In the change-history form, onlyGrzChange is the function's third argument
                    // at {3}, and the last argument is DEFAULT.
                    var str = "SELECT * FROM fnGetCarWithChanges({0}, {1}, {3}, DEFAULT) WHERE Inspectorate_Id = {0} AND {2} IS NOT NULL AND (RegistrationDate>={2} OR DeregistrationDate >={2} OR ChangeDate >={2})" + search;
                    count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + str + ") t", inspectorateId, endDate, startDate, onlyGrzChange).First();
                    return _unitOfWork.ExecuteQuery<CarView>(GetPaging(str, start, limit, sort),
                        inspectorateId, endDate, startDate, onlyGrzChange).ToList();
                }
                else
                {
                    // Without a start date, onlyGrzChange moves to {2}.
                    var str = "SELECT * FROM fnGetCarWithChanges({0}, {1}, {2}, DEFAULT) WHERE Inspectorate_Id = {0}";
                    if (!string.IsNullOrWhiteSpace(search))
                        str += " AND (1 = 1)" + search;
                    // The total is counted over the same text and arguments as the page query
                    // below it.
                    count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + str + ") t", inspectorateId, endDate, onlyGrzChange).First();
                    return _unitOfWork.ExecuteQuery<CarView>(GetPaging(str, start, limit, sort),
                        inspectorateId, endDate, onlyGrzChange).ToList();
                }
            }
        }
        /// <summary>
        /// Поиск по реквизитам
        /// </summary>
        /// <param name="inspectorate_Id">Инспекция</param>
        /// <param name="reportDate">Дата справки</param>
        /// <param name="markName">Марка</param>
        /// <param name="markList">Список марок</param>
        /// <param name="actionTypeList">Действия</param>
        /// <param name="personGroupList">Группы организаций</param>
        /// <param name="registrationDateFrom">Дата регистрации с</param>
        /// <param name="registrationDateTo">Дата регистрации по</param>
        /// <param name="deregistrationDateFrom">Дата снятия с учета c</param>
        /// <param name="deregistrationDateTo">Дата снятия с учета по</param>
        /// <param name="svrDateFrom">Дата свидетельства о регистрации с</param>
        /// <param name="svrDateTo">Дата свидетельства о регистрации по</param>
        /// <param name="checkupDateFrom">Дата следующего ТО с</param>
        /// <param name="checkupDateTo">Дата следующего ТО по</param>
        /// <param name="grz">ГРЗ</param>
        /// <param name="svr">СВР</param>
        /// <param name="psm">ПСМ</param>
        /// <param name="color">Окраска</param>
        /// <param name="engineModel">Модель двигателя</param>
        /// <param name="VIN">Идентификационный номер</param>
        /// <param name="engineNumber">Номер двигателя</param>
        /// <param name="workNumber">Номер ШК</param>
        /// <param name="transmissionNumber">Номер трансмиссии</param>
        /// <param name="mainAxleNumber">Номер гл. передачи</param>
        /// <param name="personName">Владелец</param>
        /// <param name="personNumber">Номер владелецв по базе</param>
        /// <param name="inn">ИНН</param>
        /// <param name="ogrn">ОГРН</param>
        /// <param name="enginePowerFrom">Мощность двигателя с</param>
        /// <param name="enginePowerTo">Мощность двигателя по</param>
        /// <param name="issueYearFrom">Год выдпуска с</param>
        /// <param name="issueYearTo">Год выпуска по</param>
        /// <param name="selectType">0- все; 1-только учет; 2-только архив</param>
        /// <returns></returns>
        public List<CarView> Get(long? inspectorate_Id, DateTime? reportDate, string markName, List<long> markList, List<long> personList, List<long> actionTypeList,
            List<long> personGroupList, int selectType, DateTime? registrationDateFrom, DateTime? registrationDateTo, DateTime? deregistrationDateFrom,
            DateTime? deregistrationDateTo, DateTime? svrDateFrom, DateTime? svrDateTo, DateTime? checkupDateFrom, DateTime? checkupDateTo,
            string grz, string svr, string psm, string color, string engineModel, string VIN, string engineNumber, string workNumber, string transmissionNumber, string mainAxleNumber,
            string personName, string personNumber, string inn, string ogrn, int? enginePowerFrom, int? enginePowerTo, int? issueYearFrom, int? issueYearTo, bool loadFullArchive, string kpp, string okatoCode, string district, DateTime? searchOnDate = null, int selectTop = 1000000)
        {
            // reportDate and the registration and deregistration bounds are widened to day edges
            // (start of day for "from", end of day for "to"). The svrDate and checkupDate bounds
            // are passed through unchanged.
            reportDate = DateHelper.EndOfDay(reportDate);
            registrationDateFrom = DateHelper.StartOfDay(registrationDateFrom);
            registrationDateTo = DateHelper.EndOfDay(registrationDateTo);
            deregistrationDateFrom = DateHelper.StartOfDay(deregistrationDateFrom);
            deregistrationDateTo = DateHelper.EndOfDay(deregistrationDateTo);
            searchOnDate = DateHelper.EndOfDay(searchOnDate);

            // The log line shows the inspectorate id, or the all-label when it is null, the
            // registration date range as dd.MM.yyyy, and a mode: selectType 1 and 2 give the
            // registration and archive labels, and any other value gives the all-label.
            string loggerMessage = string.Format("Инспекция: {0}, дата регистрации c {1:dd.MM.yyyy} по {2:dd.MM.yyyy}, {3}", !inspectorate_Id.HasValue ? "Все" : inspectorate_Id.ToString(),
                registrationDateFrom, registrationDateTo, (selectType == 1 ? "Учет" : (selectType == 2 ? "Архив" : "Все")));
            // The search is logged under registerName before it runs, so a failing search is still
            // logged.
            LogSelectDAO.WriteLog(registerName, loggerMessage);
            // The search runs through the spSearchCar method of the concrete UnitOfWork. If
            // _unitOfWork is some other UnitOfWorkBase, the as cast gives null and this call
            // throws NullReferenceException.
            return (_unitOfWork as UnitOfWork).spSearchCar(inspectorate_Id, reportDate, markName, markList, personList, actionTypeList,
                personGroupList, selectType, registrationDateFrom, registrationDateTo, deregistrationDateFrom, deregistrationDateTo, svrDateFrom,
                svrDateTo, checkupDateFrom, checkupDateTo, grz, svr, psm, color, engineModel, VIN, engineNumber, workNumber, transmissionNumber, mainAxleNumber,
                personName, personNumber, inn, ogrn, enginePowerFrom, enginePowerTo, issueYearFrom, issueYearTo, loadFullArchive, kpp, okatoCode, district, searchOnDate, selectTop);
        }

        /// <summary>
        /// A paged search over fnGetCarNowForUnivSearch. personGroupList and activityTypeList are
        /// applied outside the function as IN lists, and count gets the total before paging.
        /// </summary>
        public List<CarView> GetWithPaging(long? inspectorate_Id, DateTime? reportDate, string markName, List<long> personGroupList, List<long> activityTypeList, int selectType, DateTime? registrationDateFrom, DateTime? registrationDateTo, DateTime? deregistrationDateFrom,
            DateTime? deregistrationDateTo, DateTime? svrDateFrom, DateTime? svrDateTo, DateTime? checkupDateFrom, DateTime? checkupDateTo,
            string grz, string svr, string psm, string color, string engineModel, string VIN, string engineNumber, string workNumber, string transmissionNumber, string mainAxleNumber,
            string personName, string personNumber, string inn, string ogrn, int? enginePowerFrom, int? enginePowerTo, int? issueYearFrom, int? issueYearTo, int start, int limit, string sort, out int count, string kpp, string okatoCode, int selectTop = 1000000)
        {
            //проверяем соединение.
            _unitOfWork.ExecuteQuery<int>("SELECT 1").First();

            // Only reportDate and the registration and deregistration bounds are normalized. The
            // other date pairs reach the function as given.
            reportDate = DateHelper.EndOfDay(reportDate);
            registrationDateFrom = DateHelper.StartOfDay(registrationDateFrom);
            registrationDateTo = DateHelper.EndOfDay(registrationDateTo);
            deregistrationDateFrom = DateHelper.StartOfDay(deregistrationDateFrom);
            deregistrationDateTo = DateHelper.EndOfDay(deregistrationDateTo);
            string where = string.Empty;
            string personGroup = string.Empty;
            string activityType = string.Empty;
            // Turns the ids into a parenthesized list. Example: [4, 7] gives "(4,7)". An empty
            // list leaves personGroup empty, and a null list throws.
            if (personGroupList.Count > 0)
            {
                foreach (var pg in personGroupList)
                {
                    if (string.IsNullOrWhiteSpace(personGroup))
                        personGroup = "(" + pg.ToString();
                    else
                        personGroup = personGroup + "," + pg.ToString();
                }
                personGroup += ")";
            }
            // Builds activityType the same way as the person group list.
            if (activityTypeList.Count > 0)
            {
                foreach (var at in activityTypeList)
                {
                    if (string.IsNullOrWhiteSpace(activityType))
                        activityType = "(" + at.ToString();
                    else
                        activityType = activityType + "," + at.ToString();
                }
                activityType += ")";
            }
            // where starts with the person group filter when there is one.
            if (!string.IsNullOrWhiteSpace(personGroup))
            {
                where = "WHERE PersonGroup_Id in " + personGroup;
            }
            // The activity filter is joined with AND when a person group filter exists, and
            // otherwise opens the WHERE itself.
            if (!string.IsNullOrWhiteSpace(activityType))
            {
                if (!string.IsNullOrWhiteSpace(where))
                    where = where + " AND ActivityType_Id in " + activityType;
                else
                    where = "WHERE ActivityType_Id in " + activityType;
            }
            // The 33 placeholders {0} to {32} are filled by position from the argument lists
            // below. That order differs from the method signature: selectType is {3}, kpp {30},
            // okatoCode {31} and selectTop {32}.
            string str = "SELECT * FROM  [dbo].[fnGetCarNowForUnivSearch]({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19},{20},{21},{22},{23},{24},{25},{26},{27},{28},{29},{30},{31},{32}) " + where;
            // The total is counted over the whole filtered function result, with the same 33
            // arguments as the page query.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + str + ") t", inspectorate_Id, reportDate, markName, selectType,
                registrationDateFrom, registrationDateTo, deregistrationDateFrom, deregistrationDateTo, svrDateFrom,
                svrDateTo, checkupDateFrom, checkupDateTo, grz, svr, psm, color, engineModel, VIN, engineNumber, workNumber, transmissionNumber, mainAxleNumber,
                personName, personNumber, inn, ogrn, enginePowerFrom, enginePowerTo, issueYearFrom, issueYearTo, kpp, okatoCode, selectTop).First();
            // Fetches only the requested page of the same query. The argument list must stay
            // identical to the count call above.
            return _unitOfWork.ExecuteQuery<CarView>(GetPaging(str, start, limit, sort),
                inspectorate_Id, reportDate, markName, selectType,
                registrationDateFrom, registrationDateTo, deregistrationDateFrom, deregistrationDateTo, svrDateFrom,
                svrDateTo, checkupDateFrom, checkupDateTo, grz, svr, psm, color, engineModel, VIN, engineNumber, workNumber, transmissionNumber, mainAxleNumber,
                personName, personNumber, inn, ogrn, enginePowerFrom, enginePowerTo, issueYearFrom, issueYearTo, kpp, okatoCode, selectTop).ToList();
        }

        /// <summary>
        /// Wraps query s in a row_number window. sort goes through CheckSort and then into the
        /// ORDER BY as raw text. Id is added as a tie-breaker, so rows with equal sort values keep
        /// a fixed order across pages.
        /// </summary>
        public static string GetPaging(string s, int start, int limit, string sort)
        {
            sort = CheckSort(sort);
            // start is zero-based and the bounds are inclusive. Example: start 20 and limit 10
            // keep _pagenumber 21 to 30. s is a format argument, so its own {n} placeholders pass
            // through untouched.
            return string.Format("select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by "+sort,
                s, start + 1, start + limit,sort);
        }

        /// <summary>
        /// Runs on a new UnitOfWork(false) rather than _unitOfWork, so it does not use this DAO's
        /// context.
        /// </summary>
        public List<CarView> GetStealingRegisterCar()
        {
            var sql = "select * from fnGetStealingregisterCar()";
            var unitOfWork = new UnitOfWork(false);
            return unitOfWork.ExecuteQuery<CarView>(sql).ToList();
        }


        /// <summary>
        /// Also uses its own UnitOfWork(false), like the method above, with no parameters.
        /// </summary>
        public List<CarView> GetStealingRegisterDiscardPsmSvrCar()
        {
            var sql = "select * from fnGetStealingRegisterDiscardPsmSvrCar()";
            var unitOfWork = new UnitOfWork(false);
            return unitOfWork.ExecuteQuery<CarView>(sql).ToList();
        }

        /// <summary>
        /// Selects a person's cars from fnGetCar as of the end of endDate, with optional
        /// non-archive and registered-since filters, ordered by registration date.
        /// </summary>
        public List<CarView> GetByPersonNumber(Inspectorate inspectorate, long number, DateTime? endDate, bool onlyNotArchiveCars = false, DateTime? startDate = null)
        {
            // startDate is moved to the start of its day. When it is null, strStartDateCondition
            // below stays empty.
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);
            var strOnlyNotArchiveCars = onlyNotArchiveCars ? " AND IsArchive = 0" : "";
            // {3} appears in the text only when startDate is set, but startDate is always passed
            // as the fourth argument, so number stays at {2} either way.
            var strStartDateCondition = startDate.HasValue ? " AND RegistrationDate >= {3}" : "";

            // An inspectorate with Code 0, or no inspectorate, passes null as the first function
            // argument.
            return _unitOfWork.ExecuteQuery<CarView>(
            "SELECT * FROM fnGetCar({0}, {1}, DEFAULT, DEFAULT) " +
            "WHERE PersonNumber = {2} " + strOnlyNotArchiveCars + strStartDateCondition +
            " ORDER BY RegistrationDate",
            ((inspectorate != null) ? ((inspectorate.Code != 0) ? (long?)inspectorate.Id : null) : null),
            endDate, number, startDate).ToList();
        }

        /// <summary>
        /// Получить ТС по заводскому номеру и по подтвержденному талону
        /// </summary>
        /// <param name="operationType">Тип операции</param>
        /// <param name="workNumber">Введенный ТС</param>
        /// <param name="certificateSeries">Серия СТС от автомобиля</param>
        /// <param name="certificateNumber">Номер СТС от автомобиля</param>
        /// <param name="inspectionDate">для ТО - дата операции</param>
        /// <returns></returns>
        public List<CarView> GetCarByWorkNumberAndSvr(long operationType, string workNumber, string certificateSeries, string certificateNumber, DateTime? inspectionDate = null, bool isShortFound = false)
        {
            // Checkup operations go to the variant that takes inspectionDate, and
            // inspectionDate.Value throws if it is null. Other operation types ignore
            // inspectionDate and isShortFound.
            if (operationType == PlatformOperationTypeConsts.CheckupOperation)
            {
                // isShortFound switches from the variant that matches work number and certificate
                // together to the one that matches either of them.
                if (!isShortFound)
                    return new CarViewForUSMTDAO(_unitOfWork).GetCarByWorkNumberAndSvr(workNumber, certificateSeries, certificateNumber, inspectionDate.Value);
                else
                    return new CarViewForUSMTDAO(_unitOfWork).GetCarByWorkNumberOrSvr(workNumber, certificateSeries, certificateNumber, inspectionDate.Value);
            }
            else
                return new CarViewForUSMTDAO(_unitOfWork).GetCarByWorkNumberAndSvr(workNumber, certificateSeries, certificateNumber);
        }

        /// <summary>
        /// Получить список ТС для звонка ГЭПС
        /// </summary>
        /// <returns></returns>
        public List<CarView> GetForGEPSCheckupNotification()
        {
            // Today's date sets the calendar month used below.
            var dt = DateTime.Today;


            // Selects non-archived cars not marked IsInStealing whose NextCheckupDate lies between
            // the bounds that GetStartMonth and GetEndMonth give for the current month. BETWEEN
            // includes both ends.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE IsArchive = 0 AND IsInStealing = 0 AND NextCheckupDate BETWEEN {0} AND {1} ORDER BY IssuedGrz",
                DateHelper.GetStartMonth(dt), DateHelper.GetEndMonth(dt)).ToList();
        }

        /// <summary>
        /// Получить список ТС для звонка ГЭПС
        /// </summary>
        /// <returns></returns>
        public List<CarView> GetForGEPSCheckupNotificationByDays(int fromDays, int toDays)
        {
            var dt = DateTime.Today;
            // The window starts the day after today plus fromDays. Example: fromDays 0 and toDays
            // 10 give tomorrow through ten days ahead, both ends included.
            var fromDate = dt.AddDays(fromDays + 1);
            var toDate = dt.AddDays(toDays);

            // If fromDays + 1 is greater than toDays, the BETWEEN range is empty and the list
            // comes back empty.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE IsArchive = 0 AND IsInStealing = 0 AND NextCheckupDate BETWEEN {0} AND {1} ORDER BY IssuedGrz",
                fromDate, toDate).ToList();
        }

        /// <summary>
        /// Возвращает список Т.С. попадающих в список не прошедших Т.О. за период Справочно 308
        /// </summary>
        /// <returns></returns>
        public List<CarView> GetForGEPSCheckupExpiredNotification()
        {
            // Reads region option 308 as a whole number, which is used below as a count of months.
            var optionDAO = new RegionOptionDAO(_unitOfWork);
            var months = optionDAO.GetIntOption(308L);
            var currDate = DateHelper.GetStartMonth(DateTime.Today);
            // The window is half-open: from the start of the month that many months back, up to
            // but not including the start of the current month. Example: 3 covers the three full
            // months before this one.
            var fromDT = currDate.AddMonths(-months);
            var toDT = currDate;
            // Only non-archived cars not marked IsInStealing whose NextCheckupDate falls in that
            // window, ordered by GRZ.
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE IsArchive = 0 AND IsInStealing = 0 AND NextCheckupDate >= {0} AND NextCheckupDate < {1} ORDER BY IssuedGrz",
                    fromDT, toDT).ToList();
        }

        /// <summary>
        /// Получить список ТС для ГАИ
        /// </summary>
        /// <returns>Список ТС</returns>
        public List<CarViewForEisOati> GetCarsForEisOati(DateTime fromDate)
        {
            try
            {
                // Keeps cars whose NextCheckupDate is before fromDate. The departure condition
                // also lets through cars with no departure, a departure after fromDate, or both
                // departure and arrival before it.
                return _unitOfWork.ExecuteQuery<CarViewForEisOati>("SELECT * FROM vwCarForEisOati WHERE NextCheckupDate < {0} AND (DepartureDate IS NULL OR DepartureDate > {0} OR (DepartureDate < {0} AND ArrivalDate < {0}))ORDER BY NextCheckupDate",
                    fromDate).ToList();
            }
            catch (Exception e)
            {
                // Errors are wrapped in ApplicationException with the original as the inner
                // exception.
                throw new ApplicationException("Ошибка при получении машин для ЕИС ОАТИ!", e);
            }
        }

        #region Отчет по ТС с операциями

        public string GetCarsWithOperationsQuery(long? personNumber, DateTime? dateTimeFrom, DateTime? dateTimeTo)
        {
            // Returns finished SQL with the person number and date range inserted. Nulls are
            // passed through to fnGetCarWithOperationsReport as given.
            return _unitOfWork.BuildQueryString("SELECT * FROM fnGetCarWithOperationsReport({0}, {1}, {2}) ", personNumber, dateTimeFrom, dateTimeTo);
        }

        public List<CarView> GetCarsWithOperations(long? personNumber, DateTime? dateTimeFrom, DateTime? dateTimeTo)
        {
            // Runs the text built above, which already holds its values, so no parameters are
            // passed.
            return _unitOfWork.ExecuteQuery<CarView>(GetCarsWithOperationsQuery(personNumber, dateTimeFrom, dateTimeTo)).ToList();
        }

        #endregion

        #region МПГУ

        /// <summary>
        /// Получить все цвета не архивных ТС
        /// </summary>
        public List<string> GetColorsForMpgu()
        {
            try
            {
                // Returns distinct colors of non-archived cars, with null and empty colors left
                // out, in alphabetical order.
                return _unitOfWork.ExecuteQuery<string>("SELECT DISTINCT Color FROM vwCar WHERE Color IS NOT NULL AND Color <> '' AND IsArchive = 0 ORDER BY Color").ToList();
            }
            catch (Exception e)
            {
                // The wrapper's message is the current method name from ExceptionHelper, and the
                // cause is kept as the inner exception.
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), e);
            }
        }

        /// <summary>
        /// Получить данные для экспорта в МПГУ
        /// </summary>
        /// <returns>Список моделей экспорта в МПГУ</returns>
        public List<CarViewForSearch> GetCarByParams(string grz = null, string psm = null, string svr = null, string workNumber = null,
            string engineNumber = null, string mainAxleNumber = null, string transmissionNumber = null, bool withArchive = false)
        {
            // All criteria are optional, but at least one must be non-blank. If none is, the
            // ApplicationException thrown here is caught and wrapped again by the catch below.
            try
            {
                if (string.IsNullOrWhiteSpace(grz) && string.IsNullOrWhiteSpace(psm) && string.IsNullOrWhiteSpace(svr) && string.IsNullOrWhiteSpace(workNumber)
                    && string.IsNullOrWhiteSpace(engineNumber) && string.IsNullOrWhiteSpace(mainAxleNumber) && string.IsNullOrWhiteSpace(transmissionNumber))
                    throw new ApplicationException("Не заполнени ни один параметр поиска!");
                // Each criterion has the form "{n} IS NULL OR ...", so only null skips it; an
                // empty or blank string is compared as a value. workNumber matches either
                // WorkNumber or VIN. Without withArchive, only non-archived rows are returned.
                return _unitOfWork.ExecuteQuery<CarViewForSearch>(GetBaseCarWithArchive() + (withArchive ? string.Empty : " AND c.IsArchive = 0 ") +
                    " AND ({0} IS NULL OR IssuedGrz = {0}) AND ({1} IS NULL OR CurrentPsm = {1}) AND ({2} IS NULL OR IssuedSvr = {2}) AND ({3} IS NULL OR (WorkNumber = {3} OR VIN = {3})) AND ({4} IS NULL OR EngineNumber = {4}) AND ({5} IS NULL OR MainAxleNumber = {5}) AND ({6} IS NULL OR TransmissionNumber = {6})",
                    grz, psm, svr, workNumber, engineNumber, mainAxleNumber, transmissionNumber).ToList();
            }
            catch (Exception e)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), e);
            }
        }

        /// <summary>
        /// Получить данные для внешнего API МПД
        /// </summary>
        /// <returns>Список моделей экспорта во внешний API МПД</returns>
        public List<CarViewForSearch> GetForMobileApiByPersonGrzList(string personName, DateTime? birthDate, string inn, List<string> grzList)
        {
            try
            {
                // An empty GRZ list returns an empty list without querying. A null list throws,
                // and the catch wraps it.
                if (grzList.Count == 0) return new List<CarViewForSearch>();
                // inn, personName and birthDate take {0} to {2}, so the GRZ placeholders start at
                // {3}.
                var parameters = new List<object> { inn, personName, birthDate };
                var placeholders = new List<string>();
                for (int i = 0; i < grzList.Count; i++)
                {
                    // Example: two GRZ values give placeholders {3} and {4}, with the values added
                    // to parameters in the same order.
                    placeholders.Add("{" + (i + 3).ToString() + "}");
                    parameters.Add(grzList[i]);
                }
                string list = string.Join(",", placeholders);
                // The owner matches by INN, or by exact name together with birth date. Only
                // non-archived rows whose IssuedGrz is in the list are returned.
                return _unitOfWork.ExecuteQuery<CarViewForSearch>(GetBaseCarWithArchive() + "AND IsArchive = 0 AND (Inn = {0} OR (PersonName = {1} AND BirthDate = {2}))AND IssuedGrz IN (" + list + ")",
                    parameters.ToArray()).ToList();
            }
            catch (Exception e)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), e);
            }
        }

        /// <summary>
        /// Возвращает список ТС для поиска по ИНН
        /// </summary>
        /// <param name="inn">ИНН</param>
        /// <returns>Список активных ТС</returns>
        public List<CarViewForSearch> GetByInn(string inn, bool withArchive = false)
        {
            try
            {
                // Runs the text from GetQueryActiveCarByInn with no further parameters. Any error
                // is wrapped with the cause kept as the inner exception.
                return _unitOfWork.ExecuteQuery<CarViewForSearch>(GetQueryActiveCarByInn(inn, withArchive)).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе запроса списка ТС по ИНН(GetByInn)", ex);
            }
        }

        /// <summary>
        /// The WHERE 1=1 lets every caller add its conditions as " AND ...", whether or not the
        /// archive filter comes first.
        /// </summary>
        private string GetBaseCarWithArchive()
        {
            return "SELECT * FROM vwCarForSearch c WHERE 1=1";
        } 

        /// <summary>
        /// Возвращает строку запроса для поиска ТС по ИНН
        /// </summary>
        /// <param name="inn">ИНН</param>
        /// <returns>Строка запроса</returns>
        protected string GetQueryActiveCarByInn(string inn, bool withArchive = false)
        {
            try
            {
                // Without withArchive, IsArchive = 0 is put before the INN filter. The INN value
                // is inserted by BuildQueryString.
                return _unitOfWork.BuildQueryString(GetBaseCarWithArchive() + (withArchive ? string.Empty : " AND IsArchive = 0") + " AND Inn = {0}", inn);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе формирования запроса списка ТС по ИНН(GetQueryActiveCarByInn)", ex);
            }
        }

        /// <summary>
        /// Возвращает список ТС для поиска по фамилии, имени, дате рождения, и отчетству
        /// </summary>
        /// <param name="surname"></param>
        /// <param name="firstname"></param>
        /// <param name="middlename"></param>
        /// <param name="birthdate"></param>
        /// <returns>Список ТС</returns>
        public List<CarViewForSearch> GetByFIOAndBirthDate(string surname, string firstname, string middlename, DateTime birthdate, bool withArchive = false)
        {
            try
            {
                // Builds the text with the overload that takes a withArchive flag, then runs it
                // with no extra parameters.
                return _unitOfWork.ExecuteQuery<CarViewForSearch>(GetQueryActiveCarByFIOAndBirthdate(surname, firstname, middlename, birthdate, withArchive)).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе запроса списка ТС по ФИО и дате рождения(GetByFIOAndBithDate)", ex);
            }
        }

        /// <summary>
        /// Возвращает строку запроса для поиска ТС по ФИО и ДР
        /// </summary>
        /// <param name="surname"></param>
        /// <param name="firstname"></param>
        /// <param name="middlename"></param>
        /// <param name="birthdate"></param>
        /// <returns>Строка запроса</returns>
        protected string GetQueryActiveCarByFIOAndBirthdate(string surname, string firstname, string middlename, DateTime birthdate, bool withArchive = false)
        {
            try
            {
                // birthdate is moved to the start of its day so it can equal the stored BirthDate.
                birthdate = DateHelper.StartOfDay(birthdate);
                string queryMiddlename = string.Empty;
                // The Middlename condition {3} is added only for a non-blank middlename, but
                // middlename is always passed as the fourth argument, so the other indexes stay
                // fixed.
                if (!string.IsNullOrWhiteSpace(middlename))
                    queryMiddlename = " AND Middlename = {3}";
                // Surname and firstname are {0} and {1} and birthdate is {2}. The order of the
                // text does not follow the argument order, so keep the indexes matched.
                return _unitOfWork.BuildQueryString(GetBaseCarWithArchive() + (withArchive ? string.Empty : " AND IsArchive = 0") + " AND Surname = {0} AND Firstname = {1}" + queryMiddlename + " AND BirthDate={2}", surname, firstname, birthdate, middlename);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе формирования запроса списка ТС по ФИО и дате рождения(GetQueryActiveCarByFIOAndBirthdate)", ex);
            }
        }

        /// <summary>
        /// Возвращает ТС по ГРЗ на дату
        /// </summary>
        /// <param name="date">Дата</param>
        /// <param name="seriaGrz">Серия гос. номера</param>
        /// <param name="numberGrz">Номер гос. номера</param>
        /// <param name="regionGrz">Регион гос. номера</param>
        /// <returns>Представление</returns>
        public CarView GetCarViewByGrzAndDate(DateTime date, string seriaGrz, int numberGrz, int regionGrz)
        {
            try
            {
                // Returns the first row as of the given date, or null when no car had that plate
                // then.
                return _unitOfWork.ExecuteQuery<CarView>(GetQueryCarViewByGrzAndDate(date, seriaGrz, numberGrz, regionGrz)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе запроса ТС по ГРЗ и дате(GetCarViewByGrzAndDate)", ex);
            }
        }

        /// <summary>
        /// Возвращает строку запроса для поиска ТС по ГРЗ на дату
        /// </summary>
        /// <param name="date">Дата</param>
        /// <param name="seriaGrz">Серия гос. номера</param>
        /// <param name="numberGrz">Номер гос. номера</param>
        /// <param name="regionGrz">Регион гос. номера</param>
        /// <returns>Строка запроса</returns>
        protected string GetQueryCarViewByGrzAndDate(DateTime date, string seriaGrz, int numberGrz, int regionGrz)
        {
            try
            {
                // date is moved to the end of its day, so the state taken covers the whole day.
                date = DateHelper.EndOfDay(date);
                // The arguments follow a different order from the method's parameters: numberGrz
                // is {1}, seriaGrz {2} and regionGrz {3}. The function's inspectorate argument is
                // null.
                return _unitOfWork.BuildQueryString("SELECT * FROM fnGetCar(null, {0}, DEFAULT, DEFAULT) WHERE GrzNumber = {1} " + 
                    "And GrzSerie = {2} AND GrzRegion = {3}",
                    date, numberGrz, seriaGrz, regionGrz);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе формирования запроса ТС по ГРЗ и дате(GetQueryCarViewByGrzAndDate)", ex);
            }
        }

        /// <summary>
        /// Возвращает ТС по Ид на дату
        /// </summary>
        /// <param name="id">Ид</param>
        /// <param name="date">Дата</param>
        /// <returns>Представление</returns>
        public CarView GetByIdAndDate(long id, DateTime date)
        {
            try
            {
                // Returns the view row as of the end of that day, or null when the Id has no row
                // then.
                return _unitOfWork.ExecuteQuery<CarView>(GetQueryByIdAndDate(id, date)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе запроса ТС по Ид и дате(GetByIdAndDate)", ex);
            }
        }

        /// <summary>
        /// Возвращает строку запроса для поиска ТС по Ид на дату
        /// </summary>
        /// <param name="id">Ид</param>
        /// <param name="date">Дата</param>
        /// <returns>Строка запроса</returns>
        protected string GetQueryByIdAndDate(long id, DateTime date)
        {
            try
            {
                // date is moved to the end of its day before it goes to fnGetCar with a null
                // inspectorate argument.
                date = DateHelper.EndOfDay(date);
                return _unitOfWork.BuildQueryString("SELECT * FROM fnGetCar(null, {0}, DEFAULT, DEFAULT) WHERE Id = {1}",
                    date, id);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе формирования запроса ТС по Ид и дате(GetQueryByIdAndDate)", ex);
            }
        }

        /// <summary>
        /// Возвращает список ТС для поиска по фамилии, имени, дате рождения, и отчетству
        /// </summary>
        /// <param name="surname"></param>
        /// <param name="firstname"></param>
        /// <param name="middlename"></param>
        /// <param name="birthdate"></param>
        /// <returns>Список ТС</returns>
        public List<CarViewForSearch> GetByFIOAndBirthDate(string surname, string firstname, string middlename, DateTime birthdate, DateTime informationDate)
        {
            try
            {
                // This overload differs from the withArchive one by taking informationDate, which
                // selects fnGetCarForSearch.
                return _unitOfWork.ExecuteQuery<CarViewForSearch>(GetQueryActiveCarByFIOAndBirthdate(surname, firstname, middlename, birthdate, informationDate)).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе запроса списка ТС по ФИО и дате рождения(GetByFIOAndBithDate)", ex);
            }
        }

        /// <summary>
        /// Возвращает строку запроса для поиска ТС по ФИО и ДР
        /// </summary>
        /// <param name="surname"></param>
        /// <param name="firstname"></param>
        /// <param name="middlename"></param>
        /// <param name="birthdate"></param>
        /// <returns>Строка запроса</returns>
        protected string GetQueryActiveCarByFIOAndBirthdate(string surname, string firstname, string middlename, DateTime birthdate, DateTime informationDate)
        {
            try
            {
                // Only birthdate is normalized. informationDate reaches fnGetCarForSearch
                // unchanged.
                birthdate = DateHelper.StartOfDay(birthdate);
                string queryMiddlename = string.Empty;
                // Middlename is placeholder {4} here, because informationDate takes {0}. It is
                // always passed even when the condition is left out.
                if (!string.IsNullOrWhiteSpace(middlename))
                    queryMiddlename = " AND Middlename = {4}";
                // informationDate is {0}, surname {1}, firstname {2} and birthdate {3}, matching
                // the argument order given to BuildQueryString.
                return _unitOfWork.BuildQueryString("SELECT * FROM fnGetCarForSearch({0}) WHERE Surname = {1} AND Firstname = {2}" + queryMiddlename + " AND BirthDate={3}", informationDate, surname, firstname, birthdate, middlename);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе формирования запроса списка ТС по ФИО и дате рождения(GetQueryActiveCarByFIOAndBirthdate)", ex);
            }
        }
        #endregion

        #endregion
    }
}
