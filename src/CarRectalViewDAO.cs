/*
 * Returns car report rows from the fnReportCarRectal table function for an inspectorate and a
 * period.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
  public class CarRectalViewDAO : AbstractDAO<CarRectalView>
  {
    public CarRectalViewDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    public List<CarRectalView> Get(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate,
      string personType, bool isPowerNotEmpty, bool isOnlyChangedPower, int IsNotAllValue)
    {
      // Both dates are normalised with StartOfDay and EndOfDay before the query runs.
      beginDate = beginDate.StartOfDay();
      endDate = endDate.EndOfDay();

      // Unlike the IMNS report, isPowerNotEmpty is {4} and isOnlyChangedPower is {5}. All seven
      // values are passed as query parameters.
      return _unitOfWork.ExecuteQuery<CarRectalView>("SELECT * FROM fnReportCarRectal({0}, {1}, {2}, {3}, {4}, {5}, {6})",
                inspectorate_Id, beginDate, endDate, personType, isPowerNotEmpty, isOnlyChangedPower, IsNotAllValue)
                .ToList();
    }

  }
}
