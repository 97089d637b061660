/*
 * Flat row of the pledge register. It gives the pledge's date, inspectorate and owner number, the
 * mortgagee's name, both sides' series and numbers, the number of pledged cars and whether the
 * pledge is removed.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the pledge register vwMortgageOperation.
    /// </summary>
    public partial class MortgageOperationView
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public long Inspectorate_Id { get; set; }
        public long? PersonNumber { get; set; }
        /// <summary>
        /// Here Mortgagee is a name string, not the company entity.
        /// </summary>
        public string Mortgagee { get; set; }
        public string MortgageeSerie { get; set; }
        public int? MortgageeNumber { get; set; }
        public string DepositorSerie { get; set; }
        public int? DepositorNumber { get; set; }
        public int CarCount { get; set; }
        public bool IsRemoved { get; set; }
    }
}
