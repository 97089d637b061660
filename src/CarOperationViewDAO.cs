using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Data access object for View Car Operation.
    /// </summary>
    public class CarOperationViewDAO:AbstractRegisterDAO<CarOperationView>
    {
        /// <summary>
        /// Constructor to initiate DAO
        /// </summary>
        /// <param name="context">Unit of work, required in order to access a database.</param>
        public CarOperationViewDAO(UnitOfWorkBase context): base(context) { }

        /// <summary>
        /// Provides the register name.
        /// </summary>
        protected override string registerName
        {
            get
            {
                // The register is logged under this constant.
                return LogReportConsts.RegisterCarOperation;
            }
        }

        /// <summary>
        /// Provides the view name.
        /// </summary>
        protected override string viewName
        {
            get
            {
                // Rows come from this database view, not from a table, so the name must match the
                // view in the database exactly.
                return "vwCarOperation";
            }
        }

        /// <summary>
        /// Provides the column to order by.
        /// </summary>
        protected override string orderBy
        {
            get
            {
                // Rows are sorted by this column, which must exist in the view.
                return "OperationDate";
            }
        }
    }
}
