/*
 * Returns a car's OSAGO records for a web API, filtered and sorted by request parameters.
 */
using System.Linq;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Access;
using IS.DaldeNia.Core.Data.Infrastructure;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Core.Data.Operation;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
  public class OsagoWebDAO : OsagoDAO
  {
    public OsagoWebDAO(UnitOfWorkBase context) : base(context) { }

    public List<Osago> Get(long car_Id, string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
    { // для WebAPI
      // All of the car's rows from the view are loaded first, then WhereDynamic and OrderDynamic
      // filter and sort the list in memory, so the search does not reduce the rows read.
      List<Osago> lst = DbSetView.Where(x => x.Car.Id == car_Id).ToList();
      return lst.WhereDynamic(searchBy, searchByType).OrderDynamic(sortBy, defaultSortBy).ToList();
    }
  }
}
