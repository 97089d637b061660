using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the leasing register, vwLeasing.
    /// </summary>
    public partial class LeasingView
    {
        public long Id { get; set; }
        public long Inspectorate_Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime StartDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
