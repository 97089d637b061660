using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Operation in a car's history, a row of fnGetCarHistory.
    /// </summary>
    public partial class CarHistoryView
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
    }
}
