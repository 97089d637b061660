using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Leasing of a car from a leasing company, from StartDate, with its removals.
    /// </summary>
    public partial class Leasing
    {
        public long Id { get; set; }
        public virtual Car Car { get; set; }
        public virtual LeasingCompany LeasingCompany { get; set; }
        public string ContractNumber { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Note { get; set; }
        public bool IsMortgagee { get; set; }
        public virtual ICollection<LeasingRemoval> LeasingRemoval { get; set; } = new List<LeasingRemoval>();
    }
}
