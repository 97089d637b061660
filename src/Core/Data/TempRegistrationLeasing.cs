namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Leasing of a temporarily registered car.
    /// </summary>
    public partial class TempRegistrationLeasing
    {
        public long Id { get; set; }
        public virtual TempRegistrationOperation TempRegistrationOperation { get; set; }
    }
}
