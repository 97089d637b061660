using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// DAO для операции "Постановка на временный учет"
    /// </summary>
    public interface ITempRegistrationOperationDAO
    {
        /// <summary>
        /// Удаление операции по ЕПГУ (с проверкой на наличие импортированных данных) с отменой транзакции
        /// </summary>
        /// <param name="id">ID операции</param>
        void Delete(long id);

        /// <summary>
        /// Удаление операции по ЕПГУ (с проверкой на наличие импортированных данных) с подтверждение транзакции
        /// </summary>
        /// <param name="id">ID операции</param>
        void DeleteAndCommit(long id);

        /// <summary>
        /// Удалить заявление не создавая новых объектов UnitOfWork
        /// </summary>
        /// <param name="id">ID операции</param>
        void DeleteAndCommitForOtherInsp(long id);

        /// <summary>
        /// Поулчение операции целиком
        /// </summary>
        /// <param name="EPGUStatement_Id"> ИД ЕПГУ</param>
        TempRegistrationOperation GetByEPGUStatementId(string EPGUStatement_Id);

        /// <summary>
        /// Получение операции по ID
        /// </summary>
        /// <param name="id">ID операции</param>
        TempRegistrationOperation GetById(long id);

        /// <summary>
        /// Получение операции для печати
        /// </summary>
        /// <param name="id">ID операции</param>
        TempRegistrationOperation GetByIdForPrint(long id);

        /// <summary>
        /// Returns the temporary registration operation by id for the re-registration scenario.
        /// </summary>
        TempRegistrationOperation GetByIdForReregistration(long id);

        /// <summary>
        /// Получение id операции по грз машины
        /// </summary>
        long? GetByPguIdAndGrz(string grz, string grzFromOperation, string workNumber, string pguId);

        /// <summary>
        /// Получение группы для операции
        /// </summary>
        long GetMarkGroupIdOnOperationId(long id);

        /// <summary>
        /// Returns the SQL text for the PGU id and plate lookup. Its parameter values come back
        /// through the out array and must be passed along with the text.
        /// </summary>
        string GetQueryByPguIdAndGrz(string grz, string grzFromOperation, string workNumber, string pguId, out object[] parameters);

        /// <summary>
        /// Сохранение операции в базу, с проверкой и обработкой ошибок
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">ID должностного лица</param>
        /// <param name="isEdit">Признак редактирования</param>
        /// <param name="ErrorMessge">Сообщение об ошибка</param>
        /// <param name="paymentDocument">Документ об оплате</param>
        /// <param name="oldCharge_Id">ID старого значения сбора</param>
        void Save(TempRegistrationOperation operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true);

        /// <summary>
        /// Постановка на учет в другой организации, находящейся на одном экземпляре программы
        /// </summary>
        List<TempRegistrationOperation> TempRegistrationOperationsByPersonId(long person_Id);
    }

}
