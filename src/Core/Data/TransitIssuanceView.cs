/*
 * Holds one transit-register row as settable properties.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the transit register vwTransitIssuance.
    /// </summary>
    public partial class TransitIssuanceView
    {
        public long Id { get; set; }
        public long? Inspectorate_Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public long PersonNumber { get; set; }
        public string WorkNumber { get; set; }
        /// <summary>
        /// Psm is a single string here, whereas TransitIssuance keeps PsmSerie and PsmNumber apart;
        /// likewise SpecialDocumentCode is an int? while TransitIssuance.TransitCode is a string.
        /// </summary>
        public string Psm { get; set; }
        public string SpecialDocumentSerie { get; set; }
        public int? SpecialDocumentNumber { get; set; }
        public int? SpecialDocumentCode { get; set; }
        public bool IsChecked { get; set; }
    }
}
