namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of a constraint imposed on a car.
    /// </summary>
    public partial class CarConstraintType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
