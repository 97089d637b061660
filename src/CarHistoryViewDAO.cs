/*
 * Returns a car's history rows, selected by work number and issue year, from the fnGetCarHistory
 * table function, newest OperationDate first.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
  public class CarHistoryViewDAO : AbstractDAO<CarHistoryView>
  {
    public CarHistoryViewDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    public List<CarHistoryView> Get(string workNumber, int? issueYear)
    {
      // Both values go in as query parameters, and a null issueYear is passed as is.
      return _unitOfWork.ExecuteQuery<CarHistoryView>("SELECT * FROM fnGetCarHistory({0},{1}) ORDER BY OperationDate DESC", workNumber, issueYear)
              .ToList();
    }
  }
}
