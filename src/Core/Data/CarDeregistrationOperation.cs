namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Deregistration of a car.
    /// </summary>
    public partial class CarDeregistrationOperation : DAL.Registration.Operation
    {
        public virtual Car Car { get; set; }
    }
}
