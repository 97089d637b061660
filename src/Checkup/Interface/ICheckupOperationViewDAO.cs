using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration.Checkup.Interface
{
    /// <summary>
    /// DAO для получения операций "Осмотр АМТС" представления CheckupOperationView.
    /// </summary>
    public interface ICheckupOperationViewDAO
    {
        /// <summary>
        /// Получения операции по Id.
        /// </summary>
        /// <param name="checkupId">Id записи осмотра АМТС</param>
        CheckupOperationView GetById(long checkupId);
    }
}
