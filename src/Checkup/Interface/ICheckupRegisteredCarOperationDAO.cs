using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration.Checkup.Interface
{
    /// <summary>
    /// DAO для получения операций "Осмотр АМТС"
    /// </summary>
    public interface ICheckupRegisteredCarOperationDAO
    {
        /// <summary>
        /// Returns a single registered-car inspection by its own id.
        /// </summary>
        CheckupRegisteredCarOperation GetById(long id);

        /// <summary>
        /// Получения операций по Id
        /// </summary>
        /// <param name="car_Id">Id осматриваемого ТС</param>
        List<CheckupRegisteredCarOperation> Get(long car_Id);
    }
}
