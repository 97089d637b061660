/*
 * Declares a data-access contract whose one method returns a list of EngineType objects.
 */
#region

#endregion

using System.Collections.Generic;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration.Interface
{
    public interface IEngineTypeDAO
    {
        List<EngineType> GetAll();
    }
}
