namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Prescription issued about a car.
    /// </summary>
    public partial class PrescriptionObjectViolation
    {
        public long Id { get; set; }
        public virtual Car Car { get; set; }
    }
}
