using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Stolen block of blank forms of one subtype: series and number range, until returned.
    /// </summary>
    public partial class StealingSpecialDocument
    {
        public long Id { get; set; }
        public virtual Subtype Subtype { get; set; }
        public string Serie { get; set; }
        public int StartNumber { get; set; }
        public int EndNumber { get; set; }
        public DateTime? DateReturn { get; set; }
    }
}
