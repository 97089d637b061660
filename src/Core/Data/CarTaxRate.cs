using System.ComponentModel.DataAnnotations.Schema;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Tax-rate band of a car type, starting at the power Low.
    /// </summary>
    public partial class CarTaxRate
    {
        public long Id { get; set; }
        public long CarType_Id { get; set; }
        public decimal Low { get; set; }
        public decimal Rate { get; set; }

        /// <summary>
        /// Position of the band in its car type's list, set when the list is read.
        /// </summary>
        [NotMapped]
        public int Number { get; set; }
    }
}
