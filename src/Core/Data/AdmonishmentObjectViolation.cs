namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Admonishment issued about a car.
    /// </summary>
    public partial class AdmonishmentObjectViolation
    {
        public long Id { get; set; }
        public virtual Car Car { get; set; }
    }
}
