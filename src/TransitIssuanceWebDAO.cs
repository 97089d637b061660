/*
 * Exposes the three GetWithPaging overloads of TransitIssuanceViewDAO through
 * IAbstractWebRegisterDAO, forwarding each call to the base class without changing any argument.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class TransitIssuanceWebDAO : TransitIssuanceViewDAO, IAbstractWebRegisterDAO<TransitIssuanceView>
    {
        public TransitIssuanceWebDAO(UnitOfWork uow)
            : base(uow)
        {
        }

        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through an
        /// IAbstractWebRegisterDAO reference. The selectedItemsId list is passed through unchanged.
        /// </summary>
        List<TransitIssuanceView> IAbstractWebRegisterDAO<TransitIssuanceView>.GetWithPaging(Int64? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count,selectedItemsId);
        }

        /// <summary>
        /// This variant reports the total through an ITotalCounter instead of an int.
        /// </summary>
        List<TransitIssuanceView> IAbstractWebRegisterDAO<TransitIssuanceView>.GetWithPaging(Int64? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        List<TransitIssuanceView> IAbstractWebRegisterDAO<TransitIssuanceView>.GetWithPaging(Int64? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
