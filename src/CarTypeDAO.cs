/*
 * Data access object for CarType entities that adds nothing to what AbstractDAO provides.
 */
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Cache;
using IS.DaldeNia.Platform.Core.Data;


namespace IS.DaldeNia.DAL.Registration
{
    public class CarTypeDAO : AbstractDAO<CarType>
    {
        #region Constructor

        public CarTypeDAO(UnitOfWorkBase context) : base(context) {}
        
        #endregion
    }
}
