using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the register of issued aggregate documents, vwAggregateDocumentRegister.
    /// </summary>
    public partial class AggregateDocumentRegisterView
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
