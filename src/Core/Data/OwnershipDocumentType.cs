namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of an ownership document; Order sorts the list.
    /// </summary>
    public partial class OwnershipDocumentType
    {
        public long Id { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
    }
}
