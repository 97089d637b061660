/*
 * Leasing data access that adds a lookup of every leasing attached to one car.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Common;

using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class LeasingWebDAO : LeasingDAO
    {
        public LeasingWebDAO(UnitOfWorkBase context)
            :base(context)
        {
        }

        /// <summary>
        /// Matches on the car's Id and eagerly loads each leasing's LeasingRemoval and
        /// LeasingCompany, and an unknown id gives an empty list.
        /// </summary>
        public List<Leasing> GetWithCompany(long car_Id)
        {
            return DbSet.Where(x => x.Car.Id == car_Id)
                .Include(x => x.LeasingRemoval)
                .Include(x => x.LeasingCompany)
                .ToList();
        }
    }
}
