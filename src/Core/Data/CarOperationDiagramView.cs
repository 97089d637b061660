using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the registration and deregistration statistics (fnReportCarRegistration*, fnReportCarDeregistration*).
    /// </summary>
    public partial class CarOperationDiagramView
    {
        public int? InspectorateCode { get; set; }
        public string InspectorateName { get; set; }
        public DateTime? CurrentMonth { get; set; }
        public int TotalCount { get; set; }
    }
}
