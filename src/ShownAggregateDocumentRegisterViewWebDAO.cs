/*
 * Exposes the inherited register view paging queries through IAbstractWebRegisterDAO, with each
 * explicit implementation passing every argument straight to the base class. Because the
 * implementations are explicit, callers reach them only through an interface-typed reference. The
 * three overloads differ only in the extra inputs and in how the total is returned: an int, an
 * ITotalCounter, or an int along with selected item ids.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
   public class ShownAggregateDocumentRegisterViewWebDAO : ShownAggregateDocumentRegisterViewDAO, IAbstractWebRegisterDAO<ShownAggregateDocumentRegisterView>
    {
       public ShownAggregateDocumentRegisterViewWebDAO(UnitOfWorkBase context) : base(context)
       {
       }

       List<ShownAggregateDocumentRegisterView> IAbstractWebRegisterDAO<ShownAggregateDocumentRegisterView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
       {
           // The base keyword binds to the inherited method rather than back to this interface
           // method, so the call does not recurse.
           return
               base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count,
                   selectedItemsId);
       }

       List<ShownAggregateDocumentRegisterView> IAbstractWebRegisterDAO<ShownAggregateDocumentRegisterView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count)
       {
           // The total comes back as an ITotalCounter from the base overload.
           return base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search, out count);
       }

       List<ShownAggregateDocumentRegisterView> IAbstractWebRegisterDAO<ShownAggregateDocumentRegisterView>.GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count)
       {
           // This overload passes no selected item ids.
           return
               base.GetWithPaging(Inspectorate_Id, dateFrom, dateTo, start, limit, sort, search,
                   out count);
       }
    }
}
