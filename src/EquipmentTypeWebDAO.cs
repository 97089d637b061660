/*
 * Equipment type data access that adds only a constructor passing the unit of work to its base.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class EquipmentTypeWebDAO : EquipmentTypeDAO
    {
        public EquipmentTypeWebDAO(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {          
        }
    }
}
