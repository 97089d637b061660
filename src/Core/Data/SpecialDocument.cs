namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Blank form (special document): a number in a block.
    /// </summary>
    public partial class SpecialDocument
    {
        public long Id { get; set; }
        public virtual SpecialDocumentBlock SpecialDocumentBlock { get; set; }
        public int? Number { get; set; }
        public string Serie { get; set; }
    }
}
