namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Presentment issued about a car.
    /// </summary>
    public partial class PresentmentObjectViolation
    {
        public long Id { get; set; }
        public virtual Car Car { get; set; }
    }
}
