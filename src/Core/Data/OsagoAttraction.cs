namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Insurance policy of an attraction.
    /// </summary>
    public partial class OsagoAttraction
    {
        public long Id { get; set; }
        public virtual InsuranceCompany InsuranceCompany { get; set; }
        public virtual Attraction Attraction { get; set; }
    }
}
