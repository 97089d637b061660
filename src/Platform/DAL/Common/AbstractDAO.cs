namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Base of every DAO: the unit of work it reads and writes through.
    /// </summary>
    public abstract class AbstractDAO
    {
        protected UnitOfWorkBase _unitOfWork;

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }
    }
}
