using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration.Interface
{
    /// <summary>
    /// DAO для получения информации о снятии с учета
    /// </summary>
    public interface ICarDeregistrationOperationDAO
    {
        /// <summary>
        /// Returns the deregistration operation for a car. TransitIssuanceDAO treats a null result
        /// as "no deregistration" and skips the car.
        /// </summary>
        CarDeregistrationOperation GetByCarId(long car_Id);
    }
}
