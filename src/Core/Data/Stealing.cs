/*
 * Holds one theft-register record as settable properties; the class checks no format, range or
 * uniqueness of its numbers.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Record of the theft register: a stolen car, until it is returned.
    /// </summary>
    public partial class Stealing
    {
        public long Id { get; set; }
        public DateTime? DateReturn { get; set; }
        public string VIN { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string OtherAxleNumber { get; set; }
        /// <summary>
        /// PSM and SVR are each split into a series string and a nullable number, so either half
        /// can be missing on its own.
        /// </summary>
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string SvrSerie { get; set; }
        public int? SvrNumber { get; set; }
        public string OwnerName { get; set; }
        public string GrzNumber { get; set; }
        public string Mark { get; set; }
    }
}
