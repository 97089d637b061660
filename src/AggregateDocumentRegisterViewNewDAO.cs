/*
 * Supplies the AggregateDocumentRegisterView register through the shared view-register base class,
 * which gets only the unit of work and a view name from here.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.Register;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Register;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;

namespace IS.DaldeNia.DAL.Registration
{
    public class AggregateDocumentRegisterViewNewDAO : AbstractViewRegisterDAO<AggregateDocumentRegisterView>
    {
        public AggregateDocumentRegisterViewNewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork){}

        /// <summary>
        /// Database view that the base class reads the register rows from.
        /// </summary>
        protected override string viewName
        {
            get { return "vwAggregateDocumentRegister"; }
        }
    }
}
