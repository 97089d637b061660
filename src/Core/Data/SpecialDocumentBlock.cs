namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Block of blank forms of one series.
    /// </summary>
    public partial class SpecialDocumentBlock
    {
        public long Id { get; set; }
        public string Serie { get; set; }
        public virtual InternalSubtype InternalSubtype { get; set; }
        public virtual Subtype Subtype { get; set; }
    }
}
