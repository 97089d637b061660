using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Departure of a car to another inspectorate.
    /// </summary>
    public partial class CarDeparture
    {
        public long Id { get; set; }
        public virtual Car Car { get; set; }
        public virtual Inspector Inspector { get; set; }
        public virtual CarArrival CarArrival { get; set; }
        public DateTime? DepartureDate { get; set; }
    }
}
