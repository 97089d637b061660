namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of an aggregate (unit) document.
    /// </summary>
    public partial class AggregateDocumentType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
