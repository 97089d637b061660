using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportCheckupDiagram: the checkups of a month.
    /// </summary>
    public partial class CheckupDiagramView
    {
        public DateTime? CurrentMonth { get; set; }
        public int CheckupCar { get; set; }
        public int CheckupForOtherInsp { get; set; }
    }
}
