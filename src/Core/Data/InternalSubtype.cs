namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Internal subtype of a block of blank forms: region code and subtype type.
    /// </summary>
    public partial class InternalSubtype
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public int? SubtypeType { get; set; }
    }
}
