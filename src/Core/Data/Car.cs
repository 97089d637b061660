using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Car (self-propelled machine or trailer) with its current numbers and documents.
    /// </summary>
    public partial class Car
    {
        public long Id { get; set; }
        public long? Number { get; set; }
        public long? Mark_Id { get; set; }
        public virtual Mark Mark { get; set; }
        public virtual MarkOriginFactory MarkOriginFactory { get; set; }
        public virtual Country Country { get; set; }

        /// <summary>
        /// The current leasing of the car.
        /// </summary>
        public virtual Leasing Leasing { get; set; }
        public virtual ICollection<Osago> Osago { get; set; } = new List<Osago>();
        public virtual ICollection<CarOperation> CarOperation { get; set; } = new List<CarOperation>();
        public virtual ICollection<CarDeregistrationOperation> CarDeregistrationOperation { get; set; } = new List<CarDeregistrationOperation>();
        public DateTime? LastDateEdit { get; set; }
        public bool IsGetByGRZ { get; set; }
        public string VIN { get; set; }
        public int? IssueYear { get; set; }
        public string Color { get; set; }
        public string Grz { get; set; }
        public string DiscardGRZ { get; set; }
        public string Psm { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string DiscardPsmSerie { get; set; }
        public int? DiscardPsmNumber { get; set; }
        public string SvrSerie { get; set; }
        public int? SvrNumber { get; set; }
        public string DiscardSvrSerie { get; set; }
        public int? DiscardSvrNumber { get; set; }

        /// <summary>
        /// True for a text that stands where a unit number is missing ("отсутствует", "б/н", "-",
        /// "0000"): one with no digit other than 0.
        /// </summary>
        public static bool IsNotAggregateNumber(string number)
        {
            return number == null || !number.Any(c => Char.IsDigit(c) && c != '0');
        }
    }
}
