namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of identity document.
    /// </summary>
    public partial class IdentityDocumentType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
