/*
 * Loads the constraints of one car with their type, removal, inspector and inspectorate. It then
 * filters and sorts them by caller-supplied search and sort keys and tags each one with the
 * current inspectorate.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Operation;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery.Operators;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Класс запросов Ограничений для ПУ
    /// </summary>
    public class CarConstraintWebDAO : CarConstraintDAO
    {
        public CarConstraintWebDAO(UnitOfWorkBase context)
            : base(context)
        { }

        public List<CarConstraint> Get(long car_Id, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            // Only the car id is filtered in SQL. ToList loads all of that car's constraints
            // first, so WhereDynamic and OrderDynamic run in memory over the loaded list.
            var constraints = DbSet.Where(x => x.Car.Id == car_Id)
                .Include(x => x.CarConstraintType)
                .Include(x => x.CarConstraintRemoval)
                .Include(x => x.Inspector)
                .Include(x => x.Inspectorate)
                .ToList().WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy).ToList();

            // Each returned constraint carries Current.Inspectorate_Id, which is set on the loaded
            // objects only.
            foreach (CarConstraint constraint in constraints)
            {
                constraint.CurrentInspectorate_Id = Current.Inspectorate_Id;
            }

            return constraints;
        }       

    }
}
