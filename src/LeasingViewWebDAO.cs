/*
 * Makes the leasing view data access usable through the IAbstractWebRegisterDAO<LeasingView>
 * interface by implementing its three paging overloads explicitly, each forwarding its arguments
 * unchanged to the matching base method. Because the implementations are explicit, callers reach
 * them only through an interface-typed reference.
 */
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Common;


namespace IS.DaldeNia.DAL.Registration
{
    public class LeasingViewWebDAO : LeasingViewDAO, IAbstractWebRegisterDAO<LeasingView>
    {
        public LeasingViewWebDAO(UnitOfWork uow)
            : base(uow)
        {
        }

        /// <summary>
        /// This overload also passes selectedItemsId through to the base.
        /// </summary>
        List<LeasingView> IAbstractWebRegisterDAO<LeasingView>.GetWithPaging(long? Inspectorate_Id, System.DateTime? dateFrom, System.DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, selectedItemsId);
        }

        /// <summary>
        /// Here the total comes back as an ITotalCounter instead of a plain int.
        /// </summary>
        List<LeasingView> IAbstractWebRegisterDAO<LeasingView>.GetWithPaging(long? Inspectorate_Id, System.DateTime? dateFrom, System.DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        /// <summary>
        /// Same call without selected ids, returning the count as an int.
        /// </summary>
        List<LeasingView> IAbstractWebRegisterDAO<LeasingView>.GetWithPaging(long? Inspectorate_Id, System.DateTime? dateFrom, System.DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
