/*
 * Flat shape of one row of the car search view: the archive flag, the car's issued documents and
 * unit numbers, and the owner's name parts, INN and birth date, so one search can match on any of
 * them.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the car search view vwCarForSearch.
    /// </summary>
    public partial class CarViewForSearch
    {
        public long Id { get; set; }
        public bool IsArchive { get; set; }
        public string IssuedGrz { get; set; }
        public string CurrentPsm { get; set; }
        public string IssuedSvr { get; set; }
        public string WorkNumber { get; set; }
        public string VIN { get; set; }
        public string EngineNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string Inn { get; set; }
        public string PersonName { get; set; }
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        /// <summary>
        /// BirthDate is nullable, so a row with no birth date still maps.
        /// </summary>
        public DateTime? BirthDate { get; set; }
    }
}
