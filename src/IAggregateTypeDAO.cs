using System.Collections.Generic;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{    
    /// <summary>
    /// DAO для типов агрегатов
    /// </summary>
    public interface IAggregateTypeDAO
    {
        /// <summary>
        /// Загрузка связанных данных для операции
        /// </summary>
        void Load();

        /// <summary>
        /// Получение списка всех 
        /// </summary>
        List<AggregateType> GetAll();
    }
}
