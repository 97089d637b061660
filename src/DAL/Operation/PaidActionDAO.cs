using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
    /// <summary>
    /// Paid actions (fees) of operations.
    /// </summary>
    public class PaidActionDAO : AbstractDAO<PaidAction>
    {
        public PaidActionDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Loads the rows of the operation into the unit of work, attached to the operation.
        /// </summary>
        public void Load(long operation_Id)
        {
            DbSet.Where(x => x.Operation.Id == operation_Id).Load();
        }
    }
}
