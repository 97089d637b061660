using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportCheckup: the checkups an inspector of an inspectorate made in a period.
    /// </summary>
    public partial class CheckupReportView
    {
        public long Inspectorate_Id { get; set; }
        public int InspectorateCode { get; set; }
        public string InspectorateName { get; set; }
        public string Name { get; set; }
        public int CheckupCount { get; set; }
        public int CheckupForOtherInspCount { get; set; }
        public int PassedCount { get; set; }
        public int TotalCount { get; set; }
    }
}
