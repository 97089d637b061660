/*
 * Builds error-report queries over fnReportCarImnsProtocol for a date range. Both methods widen
 * the range to whole days and look up the earliest ImnsExport operation date imported in that
 * range, passing it as the sixth function argument before adding filters. The paging method marks
 * chosen rows with IsChecked, can limit to given documents, and counts before it fetches one page.
 * The print method returns only the chosen rows, with errors only, in full sorted order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarImnsViewErrorWebDAO : AbstractDAO<CarImnsViewError>
    {
        #region CRUD
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="unitOfWork">Контекст работы с БД.</param>
        public CarImnsViewErrorWebDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        #endregion

        public List<CarImnsViewError> GetCarViewImnsErrorWithPaging(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, bool isAllOperation, int page, int limit, string sort, string search, List<Guid?> document_ids, out int count, List<long> selectedItemsId, bool onlyError = true)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            

            // Only exports whose protocol import falls inside the widened range take part, so the
            // sixth argument is the earliest operation date among them, cut to start of day below.
            DateTime? minDate = _unitOfWork.DbSet<ImnsExport>().Where(c => c.DateImportProtocol >= beginDate && c.DateImportProtocol <= endDate).Min(p => p.DateOperation);

            string sqlResult = string.Empty;

            if (document_ids != null && document_ids.Count > 0)
            {
                // Each document id gets its own placeholder after the six fixed ones, e.g. two ids
                // give {6}, {7}, matching the order they are appended to parameters.
                sqlResult = @"SELECT * from fnReportCarImnsProtocol({0}, {1}, {2}, {3}, {4}, {5}) Where Document_Id IN (" + String.Join(", ", document_ids.Select((x, i) => "{" + (i + 6) + "}")) + ")";
            }
            else
                sqlResult = @"SELECT * from fnReportCarImnsProtocol({0}, {1}, {2}, {3}, {4}, {5})";

            if (selectedItemsId?.Count > 0)
            {
                string sqlSelected = string.Join(",", selectedItemsId);
                // Selected ids are written as numbers straight into the SQL; this wrapper only
                // adds the IsChecked column and drops no rows.
                sqlResult = "SELECT * FROM(SELECT CAST(CASE WHEN Id IN (" + sqlSelected + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked , * FROM(" + sqlResult + ") t) t ";

            }

            if (!string.IsNullOrWhiteSpace(search))
                sqlResult = "SELECT * FROM (" + sqlResult + ") t WHERE 1=1 " + search;

            var parameters = new object[] { inspectorate_Id, beginDate, endDate, isAllOperation, onlyError, DateHelper.StartOfDay(minDate) }.Concat((document_ids ?? new List<Guid?>()).Cast<object>()).ToArray();
            // The count runs the full unpaged query, so it reflects the search and document
            // filters but not the page window.
            count = this._unitOfWork.ExecuteQuery<CarImnsViewError>(sqlResult, parameters).Count();
            var list = this._unitOfWork.ExecuteQuery<CarImnsViewError>(GetPaging(sqlResult, page, limit, sort), parameters).ToList();
            return list;
        }

        public List<CarImnsViewError> GetCarViewImnsErrorForPrint(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, bool isAllOperation, string sort, string search, List<long> selectedItems)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            DateTime? minDate = _unitOfWork.DbSet<ImnsExport>().Where(c => c.DateImportProtocol >= beginDate && c.DateImportProtocol <= endDate).Min(p => p.DateOperation);

            string sqlResult = string.Empty;

            sqlResult = @"SELECT * from fnReportCarImnsProtocol({0}, {1}, {2}, {3}, {4}, {5}) WHERE 1=1 ";
            // selectedItems must not be null; when it is empty no Id filter is added and every
            // error row in the range is returned.
            if (selectedItems.Any())
                sqlResult = sqlResult + "AND Id IN (" + String.Join(", ", selectedItems.Select((x, i) => "{" + (i + 6) + "}")) + ") ";

                // These two lines run whatever selectedItems holds; the search, with its leading
                // AND, lands after the filters and before the ORDER BY.
                sqlResult += search;

                sqlResult += " ORDER BY " + CheckSort(sort);

            return this._unitOfWork.ExecuteQuery<CarImnsViewError>(sqlResult, new object[] { inspectorate_Id, beginDate, endDate, isAllOperation, true,
                DateHelper.StartOfDay(minDate) }.Concat(selectedItems.Cast<object>()).ToArray()).ToList();
        }

    }
}
