/*
 * Returns the tax rate rows of one car type, sorted by their Low bound and numbered in that order.
 */
using System.Linq;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.CarType;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarTaxRateDAO : AbstractDAO<CarTaxRate>
    {

        public CarTaxRateDAO(UnitOfWorkBase context)
            : base(context)
        { }

        public List<CarTaxRate> GetByCarType(long carType)
        {
            var taxRates = (DbSet.Where(x => x.CarType_Id == carType)
                           .OrderBy(l => l.Low)
                           .ToList());
            // Number is 1-based and assigned in memory after sorting. For example, Low values 0,
            // 100 and 250 get Number 1, 2 and 3. No rows gives an empty list.
            for (var i = 0; i < taxRates.Count; i++)
                taxRates.ElementAt(i).Number = i + 1;
            return taxRates;
        }
    }
}
