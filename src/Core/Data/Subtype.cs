namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Subtype of blank forms, of a special document type.
    /// </summary>
    public partial class Subtype
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long SpecialDocumentType_Id { get; set; }
    }
}
