using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.EPGU
{
    /// <summary>
    /// Car registration applications received from the public-services portal (EPGU).
    /// </summary>
    public class EPGURegistrationCarDAO : AbstractDAO<EPGURegistrationCar>
    {
        public EPGURegistrationCarDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Clears, and stores at once, the link of the applications to an operation about to be deleted.
        /// </summary>
        public void SetOperationNullAfterDeleteOperation(long operation_Id)
        {
            foreach (var application in DbSet.Where(x => x.Operation_Id == operation_Id).ToList())
                application.Operation_Id = null;
            _unitOfWork.SaveChanges();
        }
    }
}
