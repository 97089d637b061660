using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Removal (end) of a leasing, by an inspectorate.
    /// </summary>
    public partial class LeasingRemoval
    {
        public long Id { get; set; }
        public long? Leasing_Id { get; set; }
        public DateTime? RemovalDate { get; set; }
        public string RemovalReason { get; set; }
        public long Inspectorate_Id { get; set; }
    }
}
