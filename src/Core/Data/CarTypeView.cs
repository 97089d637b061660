namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the car type view vwCarType.
    /// </summary>
    public partial class CarTypeView
    {
        public long Id { get; set; }
    }
}
