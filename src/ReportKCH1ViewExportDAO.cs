/*
 * Fetches columns row1, row2 and row3 of fnReportKCH1Sub for the current year to date.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    public class ReportKCH1ViewExportDAO : AbstractDAO
    {
        #region Constructor

        public ReportKCH1ViewExportDAO(UnitOfWorkBase context) : base(context) { }

        public ReportKCH1ViewExport GetCurrent()
        {
            // The range runs from January 1 of this year to today at midnight, and null and zeros
            // fill the other arguments. Only the first row is returned, or null if there is none.
            return _unitOfWork.ExecuteQuery<ReportKCH1ViewExport>(@"SELECT row1, row2, row3 FROM fnReportKCH1Sub(null" + 
                                              ",{0},{1},0,0)", new System.DateTime(System.DateTime.Today.Year, 1, 1), System.DateTime.Today)
                                                              .FirstOrDefault();
        }

        #endregion
    }
}
