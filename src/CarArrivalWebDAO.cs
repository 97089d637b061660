/*
 * Loads CarArrival entities through the generic DAO, with each arrival's CarDeparture loaded
 * eagerly.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Operation;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarArrivalWebDAO : AbstractDAO<CarArrival>
    {
        public CarArrivalWebDAO(UnitOfWork context)
            : base(context)
        { 
        }

        /// <summary>
        /// Every base-class query built on DbSetView gets this Include, so the linked departure
        /// comes back with the arrival in the same query.
        /// </summary>
        protected override IQueryable<CarArrival> DbSetView
        {
            get
            {
                return base.DbSetView.Include(x => x.CarDeparture);
            }
        }       
    }

}
