using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportCarByInspectorateAndGroupOwner: the machines of an inspectorate on a date by owner group, agricultural ones apart.
    /// </summary>
    public partial class CarInspectorateApkReportView
    {
        public long Inspectorate_Id { get; set; }
        public int InspectorateCode { get; set; }
        public string InspectorateName { get; set; }
        public int LegalCount { get; set; }
        public int IndividualCount { get; set; }
        public int EntrepreneurCount { get; set; }
        public int FarmCount { get; set; }
        public int AgriculturalCount { get; set; }
        public int TotalCount { get; set; }
    }
}
