using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the car-operation register, vwCarOperation.
    /// </summary>
    public partial class CarOperationView
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
