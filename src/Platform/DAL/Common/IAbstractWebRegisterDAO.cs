using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// A register read page by page: the period is filtered in the database, search is an SQL
    /// condition beginning with " AND", count is the number of rows before paging.
    /// </summary>
    public interface IAbstractWebRegisterDAO<T> : IAbstractRegisterDAO<T> where T : class
    {
        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId);

        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count);

        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count);
    }
}
