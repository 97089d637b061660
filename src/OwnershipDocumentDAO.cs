/*
 * Returns the ownership documents of one car, filtered through the Car navigation's Id, with no
 * related data included.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class OwnershipDocumentDAO : AbstractDAO<OwnershipDocument>
    {
        public OwnershipDocumentDAO(UnitOfWorkBase context) : base(context)
        {
        }

        public List<OwnershipDocument> Get(long car_Id)
        {
            return DbSet.Where(x => x.Car.Id == car_Id).ToList();
        }
    }
}
