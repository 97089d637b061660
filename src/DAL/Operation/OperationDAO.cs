using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
    /// <summary>
    /// DAO of operations of every kind.
    /// </summary>
    public class OperationDAO : AbstractOperationDAO<Registration.Operation>
    {
        public OperationDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
