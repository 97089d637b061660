/*
 * Data access for car change reasons, whose GetAll returns every reason sorted alphabetically by
 * Name.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
  public class CarChangeReasonDAO : AbstractDAO<CarChangeReason>
  {
    public CarChangeReasonDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    /// <summary>
    /// The sort runs in the query, before ToList.
    /// </summary>
    public override List<CarChangeReason> GetAll()
    {
      return DbSetView.OrderBy(x => x.Name).ToList();
    }
  }
}
