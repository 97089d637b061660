/*
 * Loads the mortgaged cars of one mortgage operation, with their car operations, into the context
 * without returning them.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Registration
{
    public class MortgagedCarDAO : AbstractDAO<MortgagedCar>
    {

        public MortgagedCarDAO(UnitOfWorkBase context)
            : base(context)
        {
        }



        public void Load(long operation_Id)
        {
            // Load only fills the context; callers read the entities from it afterwards.
            DbSet.Include(x => x.CarOperation).Where(x => x.MortgageOperation.Id == operation_Id).Load(); 
        }
    }
}
