namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Paid action (fee) of an operation, paid by a payment document.
    /// </summary>
    public partial class PaidAction
    {
        public long Id { get; set; }
        public virtual DAL.Registration.Operation Operation { get; set; }
        public long? PaymentDocument_Id { get; set; }
    }
}
