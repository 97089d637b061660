using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the view vwCarForEisOati: a car whose checkup is overdue.
    /// </summary>
    public partial class CarViewForEisOati
    {
        public long Id { get; set; }
        public DateTime? NextCheckupDate { get; set; }
        public DateTime? DepartureDate { get; set; }
        public DateTime? ArrivalDate { get; set; }
    }
}
