using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the register of shown aggregate documents, vwShownAggregateDocumentRegister.
    /// </summary>
    public partial class ShownAggregateDocumentRegisterView
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
