namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Factory of origin.
    /// </summary>
    public partial class OriginFactory
    {
        public long Id { get; set; }
    }
}
