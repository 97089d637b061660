namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Checkup (technical inspection) of a registered car, made on a car operation.
    /// </summary>
    public partial class CheckupRegisteredCarOperation : DAL.Registration.Operation
    {
        public long? CarOperation_Id { get; set; }
        public virtual CheckupResult CheckupResult { get; set; }
    }
}
