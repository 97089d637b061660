using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Класс, содержащий методы для работы с БД регистрации состояния оборудования.
    /// </summary>
    public class SvrRegisterViewWebDAO : SvrRegisterViewDAO, IAbstractWebRegisterDAO<SvrRegisterView>
    {
        /// <summary>Создает экземпляр класса</summary>
        /// <param name="uow"></param>
        public SvrRegisterViewWebDAO(UnitOfWork uow) : base(uow) { }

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
        List<SvrRegisterView> IAbstractWebRegisterDAO<SvrRegisterView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            // This explicit interface implementation is reachable only through an
            // IAbstractWebRegisterDAO<SvrRegisterView> reference. Filtering by inspectorate and
            // period, paging, sorting and selection marking are all left to SvrRegisterViewDAO,
            // and the arguments pass through unchanged.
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
        List<SvrRegisterView> IAbstractWebRegisterDAO<SvrRegisterView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            // This is the same forwarding, except the total comes back as an ITotalCounter instead
            // of an int, and no selection list is passed.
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
        List<SvrRegisterView> IAbstractWebRegisterDAO<SvrRegisterView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            // This is the same forwarding for callers that need only an int total and have no
            // selection. Changing behaviour here means changing the base method, which all three
            // overloads share.
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
