using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Arrival of a car after its departure.
    /// </summary>
    public partial class CarArrival
    {
        public long Id { get; set; }
        public virtual CarDeparture CarDeparture { get; set; }
        public DateTime? ArrivalDate { get; set; }
    }
}
