using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration.Interface
{
    /// <summary>
    /// DAO для получения информации об учете с помощью операций Постановки и Снятия
    /// </summary>
    public interface ICarOperationDAO
    {
        /// <summary>
        /// Поиск операций PowersChangeOperation и CarChangeOperation без операции СнятияОбучета до и в указанном промежутке после конца операции, если этот конец указан
        /// </summary>
        List<CarOperation> GetCarOperationsWhithoutDeregistration(long CarId);

        /// <summary>
        /// Получаем операцию по ID
        /// </summary>
        CarOperation GetById(long id);
        /// <summary>
        /// Получение списка операций по машине
        /// </summary>
        /// <param name="carId">Id машины</param>
        List<PsmSvr> GetCarPsmSvr(long carId);

        /// <summary>
        /// Получение операций по машине
        /// </summary>
        List<Operation> GetCarOperations(long carId);
    }
}
