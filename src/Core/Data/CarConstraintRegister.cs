using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Record of the register of car constraints, until it is removed.
    /// </summary>
    public partial class CarConstraintRegister
    {
        public long Id { get; set; }
        public string VIN { get; set; }
        public DateTime? DateRemoval { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string SvrSerie { get; set; }
        public int? SvrNumber { get; set; }
        public string OwnerName { get; set; }
        public string GrzNumber { get; set; }
        public string Mark { get; set; }
    }
}
