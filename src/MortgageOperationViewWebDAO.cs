/*
 * Exposes the mortgage operation view DAO through IAbstractWebRegisterDAO: each explicit interface
 * method passes its arguments unchanged to the matching base GetWithPaging overload.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class MortgageOperationViewWebDAO : MortgageOperationViewDAO, IAbstractWebRegisterDAO<MortgageOperationView>
    {
        /// <summary>
        /// Takes the concrete UnitOfWork rather than UnitOfWorkBase.
        /// </summary>
        public MortgageOperationViewWebDAO(UnitOfWork uow) : base(uow)
        {
        }

        /// <summary>
        /// The three overloads differ only in how the total comes back: as an int, as an
        /// ITotalCounter, or as an int with the selected item ids passed along. Because they are
        /// explicit, they can be called only through the interface type.
        /// </summary>
        List<MortgageOperationView> IAbstractWebRegisterDAO<MortgageOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count, selectedItemsId);
        }

        List<MortgageOperationView> IAbstractWebRegisterDAO<MortgageOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }

        List<MortgageOperationView> IAbstractWebRegisterDAO<MortgageOperationView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
        {
            return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
        }
    }
}
