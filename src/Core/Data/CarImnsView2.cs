/*
 * Holds one row of the GIBDD-format tax-service report as settable properties with no logic of
 * their own. Nullable members can stay null when a row has no value, while TypeOperation and
 * IsPhysical always hold one, defaulting to 0 and false.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the tax-service (IMNS) car report in GIBDD format (fnReportCarIMNS2): TypeOperation 11 registration, 41 change, 62 deregistration.
    /// </summary>
    public partial class CarImnsView2
    {
        public long Id { get; set; }
        public long? Number { get; set; }
        public int TypeOperation { get; set; }
        public DateTime? OperationDate { get; set; }
        public int? InspectorateCode { get; set; }
        public string PersonName { get; set; }
        public string Inn { get; set; }
        public string PersonAddress { get; set; }
        public string District { get; set; }
        public bool IsPhysical { get; set; }
        public string VIN { get; set; }
        public string Mark { get; set; }
        public int? IssueYear { get; set; }
        /// <summary>
        /// Only the LS engine power is carried here, while CarOperation keeps both kW and LS.
        /// </summary>
        public decimal? EnginePowerLS { get; set; }
        public string IssuedGrz { get; set; }
    }
}
