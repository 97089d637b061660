namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Document of ownership of a car.
    /// </summary>
    public partial class OwnershipDocument
    {
        public long Id { get; set; }
        public virtual Car Car { get; set; }
    }
}
