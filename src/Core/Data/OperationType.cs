namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of operation.
    /// </summary>
    public partial class OperationType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
