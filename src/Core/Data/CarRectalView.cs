using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the reconciliation report with the tax service (fnReportCarRectal): a car on the register with its owner and engine power.
    /// </summary>
    public partial class CarRectalView
    {
        public long Id { get; set; }
        public long Car_Id { get; set; }
        public int? InspectorateCode { get; set; }
        public long? PersonNumber { get; set; }
        public string PersonName { get; set; }
        public string Inn { get; set; }
        public string PersonGroupName { get; set; }
        public string PersonAddress { get; set; }
        public string District { get; set; }
        public string VIN { get; set; }
        public string WorkNumber { get; set; }
        public string Mark { get; set; }
        public int? IssueYear { get; set; }
        public decimal? EnginePowerLS { get; set; }
        public string IssuedGrz { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
