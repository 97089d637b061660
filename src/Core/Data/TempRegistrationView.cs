/*
 * Holds one register row as settable properties. Id, PersonNumber and the two flags always carry a
 * value, while the dates, links and car fields may be null. The same columns serve both kinds of
 * row, and IsCheckup tells them apart.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of vwTempRegistration: a temporary registration (IsCheckup = 0) or a checkup for another inspectorate (IsCheckup = 1).
    /// </summary>
    public partial class TempRegistrationView
    {
        public long Id { get; set; }
        public bool IsChecked { get; set; }
        public long PersonNumber { get; set; }
        public bool IsCheckup { get; set; }
        public long? Inspectorate_Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DeregistrationDate { get; set; }
        public long? CheckupTempRegistration_Id { get; set; }
        public string GRZNumber { get; set; }
        public string Mark { get; set; }
        public string CarName { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// The discarded SVR is spread over series, number, issuer and issue date, and these four
        /// fields are not adjacent here; all four are nullable.
        /// </summary>
        public string DiscardSvrSerie { get; set; }
        public string OtherAxleNumber { get; set; }
        public string DiscardSvrIssued { get; set; }
        public DateTime? DiscardSvrIssueDate { get; set; }
        public int? DiscardSvrNumber { get; set; }
        public string Note { get; set; }
    }
}
