namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the view vwCarDepartureArrival: a departure of a car and its arrival, if any.
    /// </summary>
    public partial class CarDepartureArrivalView
    {
        public long Id { get; set; }
        public long Car_Id { get; set; }
        public long? CarArrival_Id { get; set; }
    }
}
