/*
 * Entity Framework data access for CheckupResult entities that relies entirely on the inherited
 * base DAO and its unit of work.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Registration.Checkup.Interface;
using IS.DaldeNia.Platform.DAL.Common;
using System.Linq.Expressions;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// DAO сущности: CheckupResult
    /// </summary>
    public class CheckupResultDAO: AbstractDAO<CheckupResult>
    {

        public CheckupResultDAO(UnitOfWorkBase context): base(context)
        {}
    }
}
