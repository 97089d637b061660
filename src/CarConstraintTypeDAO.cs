using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarConstraintTypeDAO : AbstractDAO<CarConstraintType>, ICarConstraintTypeDAO
    {
        public CarConstraintTypeDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Max runs in the database; on an empty table it returns null.
        /// </summary>
        public long? GetMaxId() 
        {
            return _unitOfWork.DbSet<CarConstraintType>().Max(e => (long?)e.Id);
        }
    }
}
