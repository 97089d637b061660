/*
 * Extends the shared Operation base with links to the deregistered car, its deregistration reason
 * and its ownership document.
 */
namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Deregistration of a car.
    /// </summary>
    public partial class CarDeregistrationOperation : DAL.Registration.Operation
    {
        public virtual Car Car { get; set; }
        public virtual DeregistrationReason DeregistrationReason { get; set; }
        public virtual OwnershipDocument OwnershipDocument { get; set; }
    }
}
