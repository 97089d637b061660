using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{    
    /// <summary>
    /// DAO для справочника "Типы наложений ограничений"
    /// </summary>
    public interface ICarConstraintTypeDAO
    {
        /// <summary>
        /// Получения идентификатора самого старшего элемента из справочника, если он есть
        /// </summary>
        long? GetMaxId();
    }
}
