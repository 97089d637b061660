/*
 * Adds one list to the entity contract, selected by an inspectorate and two nullable dates.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public interface IAbstractRegisterDAO<T> : IAbstractDAO<T> where T : class
    {
        List<T> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate);
    }
}
