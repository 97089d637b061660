/*
 * Reads the operations of one car. Regular operations and deregistration operations are each
 * loaded with their type, inspector and inspectorate, then filtered in memory, merged and sorted.
 * A second method returns the inspectorate of the first operation found for a car.
 */
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarOperationWebDAO : CarOperationDAO
    {
        public CarOperationWebDAO(UnitOfWorkBase context)
            : base(context)
        { }
        public List<Operation> GetCarOperations(long CarId, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            // AsEnumerable ends the database query, so WhereDynamic and OrderDynamic run on loaded
            // entities, and Union drops items from the two sets that compare equal.
            return this.DbSet.Include(x => x.OperationType)
                    .Include(x => x.Inspector).Include(x => x.Inspector.Inspectorate).Where(x => x.Car.Id == CarId).AsEnumerable<Operation>().WhereDynamic(searchBy, searchByType)
                    .Union(_unitOfWork.DbSet<CarDeregistrationOperation>().Include(x => x.OperationType)
                    .Include(x => x.Inspector).Include(x => x.Inspector.Inspectorate).Where(x => x.Car.Id == CarId).AsEnumerable<Operation>().WhereDynamic(searchBy, searchByType))
                    .OrderDynamic(sortBy, defaultSortBy).ToList();
        }

        public long? GetFirstInspectorateIdOperationForCurrentCar(long carId)
        {
            // FirstOrDefault has no ordering here, and a car with no operation yields null.
            var op = this.DbSet.Include(x => x.Inspector).FirstOrDefault(x => x.Car_Id == carId);
            return op?.Inspectorate_Id;
        }
    }
}
