using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the deregistration register, vwCarDeregistrationOperation.
    /// </summary>
    public partial class CarDeregistrationOperationView
    {
        public long Id { get; set; }
        public long Car_Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
