/*
 * Builds IMNS car report rows from SQL table functions. Get runs fnReportCarImns, can union it
 * with fnReportStealingCarImns and filter it by update timestamp, and can then drop cars in
 * memory. Both GetCarViewImnsError overloads run fnReportCarImnsProtocol, using the earliest
 * operation date of exports imported in the period, and keep one row per document.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
  public class CarImnsViewDAO : AbstractDAO<CarImnsView>
  {
    public CarImnsViewDAO(UnitOfWorkBase context) : base(context)
    {
    }

    public List<CarImnsView> Get(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, bool? isPhysical, bool isPowerNotEmpty, bool isOnlyChangedPower, string cityDistrict,
      bool isOnlyRegistered, bool isAllOperation, bool withStealings, long? updateTimestamp = null)
    {
      beginDate = beginDate.StartOfDay();
      endDate = endDate.EndOfDay();

      List<CarImnsView> carImns;

      // The timestamp is written into the SQL text rather than passed as a parameter. The same
      // filter follows each SELECT, so it applies to both parts of the union.
      string updateStamp = updateTimestamp.HasValue ? $" WHERE UpdateTimestamp > {updateTimestamp}" : string.Empty;
      string imnsCarQuery= "SELECT * FROM fnReportCarImns({0}, {1}, {2}, {3}, {4}, {5}, {6},{7},DEFAULT) ";
      // The stealing function uses only the first four parameters: inspectorate, begin date, end
      // date and isPhysical.
      string stolenImnsCarQuery = "UNION ALL Select * from fnReportStealingCarImns({0}, {1}, {2}, {3}) ";
      if (withStealings)
      {
        // Parameter order matters here: isOnlyChangedPower is {4} and isPowerNotEmpty is {5}. A
        // null cityDistrict becomes an empty string.
        carImns = _unitOfWork.ExecuteQuery<CarImnsView>($"{imnsCarQuery} {updateStamp} {stolenImnsCarQuery} {updateStamp}",
                inspectorate_Id, beginDate, endDate, isPhysical, isOnlyChangedPower, isPowerNotEmpty, cityDistrict ?? string.Empty, isAllOperation).ToList();
      }
      else
      {
        carImns = _unitOfWork.ExecuteQuery<CarImnsView>($"{imnsCarQuery} {updateStamp}",
                inspectorate_Id, beginDate, endDate, isPhysical, isOnlyChangedPower, isPowerNotEmpty, cityDistrict ?? string.Empty, isAllOperation).ToList();
      }
      // Every car with any row of type IsRegistered loses all of its rows, that row included.
      // Example: car 1 has an IsRegistered row and one other row, and car 2 has only another type;
      // only car 2's rows are returned.
      if (isOnlyRegistered)
      {
        List<CarImnsView> deregistrationList =
            carImns.Where(x => x.OperationType_Id == (long)OperationsType.IsRegistered).ToList();
        return carImns.Where(x =>
            !deregistrationList.Exists(y => y.Car_Id == x.Car_Id)
            ).ToList();
      }
      return carImns;
    }

    public List<CarImnsViewError> GetCarViewImnsError(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, bool isAllOperation, bool onlyError = true)
    {
      beginDate = beginDate.StartOfDay();
      endDate = endDate.EndOfDay();

      // This is the earliest DateOperation among exports whose protocol was imported in the
      // period. It is passed through StartOfDay as the sixth argument.
      DateTime? dateOperation = this._unitOfWork.DbSet<ImnsExport>()
        .Where(c => c.DateImportProtocol >= beginDate && c.DateImportProtocol <= endDate)
        .Min(p => p.DateOperation);

      var carimns = _unitOfWork.ExecuteQuery<CarImnsViewError>("SELECT * from fnReportCarImnsProtocol({0}, {1}, {2}, {3}, {4}, {5})",
                inspectorate_Id, beginDate, endDate, isAllOperation, onlyError, dateOperation.StartOfDay())
                .OrderByDescending(x => x.DateImportProtocol)
                .ToList();

      // GroupBy keeps element order, so after the descending sort the first row in each group is
      // the latest import for that Document_Id. Rows with a null Document_Id share one group.
      // Example: document X imported on the 3rd and the 1st keeps the row from the 3rd.
      List<IGrouping<Guid?, CarImnsViewError>> documentGroups = carimns.GroupBy(x => x.Document_Id).ToList();
      carimns.Clear();
      foreach (IGrouping<Guid?, CarImnsViewError> documentGroup in documentGroups)
      {
        carimns.Add(documentGroup.FirstOrDefault());
      }

      return carimns;
    }

    public List<CarImnsViewError> GetCarViewImnsError(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, bool isAllOperation, List<Guid?> document_ids, bool onlyError = true)
    {
      beginDate = beginDate.StartOfDay();
      endDate = endDate.EndOfDay();

      DateTime? dateOperation = this._unitOfWork.DbSet<ImnsExport>()
       .Where(c => c.DateImportProtocol >= beginDate && c.DateImportProtocol <= endDate)
       .Min(p => p.DateOperation);

      // Each id is a parameter of its own, from {6} on, after the earliest operation date at {5}.
      var carimns = _unitOfWork.ExecuteQuery<CarImnsViewError>("SELECT * from fnReportCarImnsProtocol({0}, {1}, {2}, {3}, {4}, {5}) Where Document_Id IN (" + string.Join(", ", document_ids.Select((x, i) => "{" + (i + 6) + "}")) + ")",
               new object[] { inspectorate_Id, beginDate, endDate, isAllOperation, onlyError, dateOperation }.Concat(document_ids.Cast<object>()).ToArray())
               .ToList();

      // No sort comes before this grouping, so the row kept for each document is whichever one the
      // query returned first.
      List<IGrouping<Guid?, CarImnsViewError>> documentGroups = carimns.GroupBy(x => x.Document_Id).ToList();
      carimns.Clear();
      foreach (IGrouping<Guid?, CarImnsViewError> documentGroup in documentGroups)
      {
        carimns.Add(documentGroup.FirstOrDefault());
      }

      return carimns;
    }
  }
}
