/*
 * Provides data access for EngineType records through the generic AbstractDAO, bound to the
 * caller's unit of work, and exposes it as IEngineTypeDAO.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Registration.Interface;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common.Interface;

namespace IS.DaldeNia.DAL.Registration
{
    public class EngineTypeDAO : AbstractDAO<EngineType>, IEngineTypeDAO
    {
        #region CRUD
        public EngineTypeDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork)
        {
        }
        #endregion
    }
}
