using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Класс, содержащий методы для работы с БД типов оборудования
    /// </summary>
    public class EquipmentTypeDAO : IS.DaldeNia.Platform.DAL.Common.AbstractDAO<EquipmentType>
    {
        /// <summary>Создает экземпляр класса</summary>
        /// <param name="unitOfWork"></param>
        public EquipmentTypeDAO(IS.DaldeNia.DAL.Common.UnitOfWork unitOfWork)
            : base(unitOfWork)
        { }

    }
}
