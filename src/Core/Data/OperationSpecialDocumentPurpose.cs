namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Purpose of a special document in an operation.
    /// </summary>
    public partial class OperationSpecialDocumentPurpose
    {
        public long Id { get; set; }
    }
}
