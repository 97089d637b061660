/*
 * Makes the car operation view data access class usable through the web register interface. Each
 * of its three paging overloads is implemented explicitly and forwards its arguments unchanged to
 * the inherited GetWithPaging of the same shape.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarOperationViewWebDAO : CarOperationViewDAO, IAbstractWebRegisterDAO<CarOperationView>
    {
        /// <summary>
        /// The unit of work is handed to the base class, and this class declares no fields of its
        /// own.
        /// </summary>
        public CarOperationViewWebDAO(UnitOfWork uow)
            : base(uow)
        { }

        /// <summary>
        /// Because these overloads are explicit, they are reached through the interface type. The
        /// selectedItemsId list goes to the base call as given.
        /// </summary>
        List<CarOperationView> IAbstractWebRegisterDAO<CarOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit,
            string sort, string search, out int count, List<long> selectedItemsId)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, selectedItemsId);
        }

        /// <summary>
        /// The total comes back as the ITotalCounter that the base overload fills, not as a plain
        /// integer.
        /// </summary>
        List<CarOperationView> IAbstractWebRegisterDAO<CarOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        List<CarOperationView> IAbstractWebRegisterDAO<CarOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
