/*
 * Exposes the car deregistration operation view data access as an IAbstractWebRegisterDAO by
 * explicitly implementing its three paging overloads. Each one forwards its arguments unchanged to
 * the matching inherited GetWithPaging. The overloads differ only in how the total comes back (an
 * int or an ITotalCounter) and whether a list of selected item ids is passed.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Interface;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Interface;
using System;
using System.Collections.Generic;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarDeregistrationOperationViewWebDAO : CarDeregistrationOperationViewDAO, IAbstractWebRegisterDAO<CarDeregistrationOperationView>
    {
        public CarDeregistrationOperationViewWebDAO(Platform.DAL.Common.UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// These overloads are explicit implementations, so they are reachable only through an
        /// interface reference. Calls made on the class type reach the inherited methods directly.
        /// </summary>
        List<CarDeregistrationOperationView> IAbstractWebRegisterDAO<CarDeregistrationOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, selectedItemsId);
        }

        List<CarDeregistrationOperationView> IAbstractWebRegisterDAO<CarDeregistrationOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
             return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        /// <summary>
        /// This overload reports the total through an ITotalCounter instead of a plain int.
        /// </summary>
        List<CarDeregistrationOperationView> IAbstractWebRegisterDAO<CarDeregistrationOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
