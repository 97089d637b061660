using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Класс, содержащий методы для работы с БД
    /// </summary>
    public class CertificationDAO: IS.DaldeNia.Platform.DAL.Common.AbstractDAO<Certification>
    {
        /// <summary>Создает экземпляр класса</summary>
        /// <param name="unitOfWork"></param>
        public CertificationDAO(IS.DaldeNia.DAL.Common.UnitOfWork unitOfWork)
            : base(unitOfWork)
        { }

    }
}
