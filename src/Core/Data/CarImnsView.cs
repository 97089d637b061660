using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the tax-service (IMNS) car report, format 2005 (fnReportCarImns, fnReportStealingCarImns): a car operation or a theft with the owner and the car.
    /// </summary>
    public partial class CarImnsView
    {
        public long Id { get; set; }
        public long? Car_Id { get; set; }
        public long? OperationType_Id { get; set; }
        public string OperationTypeName { get; set; }
        public DateTime? OperationDate { get; set; }
        public long? Inspectorate_Id { get; set; }
        public int? InspectorateCode { get; set; }
        public long? PersonNumber { get; set; }
        public string PersonName { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public DateTime? BirthDate { get; set; }
        public string PersonAddress { get; set; }
        public string District { get; set; }
        public bool IsPhysical { get; set; }
        public string VIN { get; set; }
        public string WorkNumber { get; set; }
        public string Mark { get; set; }
        public int? IssueYear { get; set; }
        public decimal? EnginePowerLS { get; set; }
        public string IssuedGrz { get; set; }
        public long UpdateTimestamp { get; set; }
    }
}
