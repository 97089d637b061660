using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Temporary registration of a car from StartDate to DeregistrationDate, or (IsCheckup) the record
    /// of a car checked for another inspectorate; the _Cache columns keep the person and portal
    /// statement of the operation for the statement searches.
    /// </summary>
    public partial class TempRegistrationOperation : DAL.Registration.Operation
    {
        public bool IsCheckup { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DeregistrationDate { get; set; }
        public virtual TempRegistrationOwner TempRegistrationOwner { get; set; }
        public virtual InsuranceCompany InsuranceCompany { get; set; }
        public virtual Category Category { get; set; }
        public long? MarkGroup_Id { get; set; }
        public string Mark { get; set; }
        public string CarName { get; set; }
        public string GRZNumber { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string OtherAxleNumber { get; set; }
        public string Color { get; set; }
        public string DiscardSvrSerie { get; set; }
        public int? DiscardSvrNumber { get; set; }
        public DateTime? DiscardSvrIssueDate { get; set; }
        public string DiscardSvrIssued { get; set; }
        public string Note { get; set; }
        public long? Person_Id_Cache { get; set; }
        public string EPGUStatement_Id_Cache { get; set; }
        public virtual ICollection<TempRegistrationLeasing> TempRegistrationLeasing { get; set; } = new List<TempRegistrationLeasing>();
        public virtual ICollection<CheckupTempRegistrationCarOperation> CheckupTempRegistrationOperation { get; set; } = new List<CheckupTempRegistrationCarOperation>();
    }
}
