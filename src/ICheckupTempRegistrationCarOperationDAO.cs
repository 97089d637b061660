using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// DAO для осмотра АМТС во временной регистрации
    /// </summary>
    public interface ICheckupTempRegistrationCarOperationDAO
    {
        /// <summary>
        /// Returns the inspections belonging to the given temporary registration operation.
        /// </summary>
        List<CheckupTempRegistrationCarOperation> Get(long tempRegistrationOperationId);

        /// <summary>
        /// Returns a single inspection by its own id, not by the registration operation id.
        /// </summary>
        CheckupTempRegistrationCarOperation GetById(long id);

        /// <summary>
        /// Получение номера акта осмотра АМТС с предыдущей операции
        /// </summary>
        string GetCheckupNumberOfAct(long id);

        /// <summary>
        /// Получение Результат осмотра АМТС с предыдущей операции
        /// </summary>
        string GetCheckupResultNote(long id);

        /// <summary>
        /// Получения последнего осмотра по АМТС из истории предыдущих операций
        /// </summary>
        /// <param name="tempRegistrationOperationId">ID операций постановок на временный учет</param>
        CheckupTempRegistrationCarOperation GetLast(long tempRegistrationOperationId);

        /// <summary>
        /// Получения последнего осмотра АМТС
        /// </summary>
        /// <param name="operationId">ID операции осмотра АМТС</param>
        CheckupTempRegistrationCarOperation GetLastCheckupForCar(long operationId);
        /// <summary>
        /// Загрузка дочерних для операции
        /// </summary>
        /// <param name="operation_Id">ID операции осмотра АМТС</param>
        void Load(long operation_Id);

        /// <summary>
        /// Загрузка дочерних для операции
        /// </summary>
        /// <param name="operation_Id">ID операции осмотра АМТС</param>
        void LoadForTempRegistration(long operation_Id);
        /// <summary>
        /// Сохранение операции в базу, с проверкой и обработкой ошибок
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">ID должностного лица</param>
        /// <param name="isEdit">Признак редактирования</param>
        /// <param name="ErrorMessge">Сообщение об ошибка</param>
        /// <param name="paymentDocument">Документ об оплате</param>
        /// <param name="oldCharge_Id">ID старого значения сбора</param>
        void Save(CheckupTempRegistrationCarOperation operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true);

        /// <summary>
        /// Сохранение операции в базу, с проверкой и обработкой ошибок
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">ID должностного лица</param>
        /// <param name="isEdit">Признак редактирования</param>
        /// <param name="ErrorMessge">Сообщение об ошибка</param>
        /// <param name="paymentDocument">Документ об оплате</param>
        void Save(List<CheckupTempRegistrationCarOperation> operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id);
    }
}
