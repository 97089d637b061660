namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Factory that made cars of a mark.
    /// </summary>
    public partial class MarkOriginFactory
    {
        public long Id { get; set; }
        public virtual Mark Mark { get; set; }
        public virtual OriginFactory OriginFactory { get; set; }
    }
}
