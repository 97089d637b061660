namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Insurance policy (OSAGO) of a car.
    /// </summary>
    public partial class Osago
    {
        public long Id { get; set; }
        public virtual Car Car { get; set; }
        public long? Car_Id { get; set; }
        public virtual InsuranceCompany InsuranceCompany { get; set; }
    }
}
