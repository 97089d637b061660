/*
 * Maps a row of the car register view: the owner, the inspectorates, the dates, and the car's
 * numbers and documents. The PSM and SVR appear in issued, discarded and current text forms and as
 * separate series and number fields. Only AllAxleNumbersText computes a value; the other text
 * properties pass a column through unchanged.
 */
using System;
using System.Linq;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the car register view vwCar: one row per registration of a car, active or archived.
    /// </summary>
    public partial class CarView
    {
        public long Id { get; set; }
        /// <summary>
        /// Id keys the row, while the nullable Car_Id is shared by the rows of one car.
        /// </summary>
        public long? Car_Id { get; set; }
        public bool IsChecked { get; set; }
        public bool IsArchive { get; set; }
        /// <summary>
        /// Unlike the other flags, IsInStealing is nullable, so a row may leave it unset.
        /// </summary>
        public bool? IsInStealing { get; set; }
        public bool IsInConstraint { get; set; }
        public long Inspectorate_Id { get; set; }
        public long RegisteredInspectorate_Id { get; set; }
        /// <summary>
        /// CarViewForUSMTDAO counts a row as registered on a date when RegistrationDate is on or
        /// before it and DeregistrationDate is null or on or after it.
        /// </summary>
        public DateTime RegistrationDate { get; set; }
        public DateTime? RegistrationEndDate { get; set; }
        public DateTime? DeregistrationDate { get; set; }
        public DateTime? ChangeDate { get; set; }
        public DateTime? NextCheckupDate { get; set; }
        public long Person_Id { get; set; }
        public long PersonNumber { get; set; }
        public string PersonName { get; set; }
        public string IssuedPsm { get; set; }
        public string DiscardPsm { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string PersonAddress { get; set; }
        public string PersonGroupName { get; set; }
        public string SpecialNotes { get; set; }
        public string SvrNotes { get; set; }
        public long PersonGroup_Id { get; set; }
        public long ActivityType_Id { get; set; }
        public string INN { get; set; }
        public string KPP { get; set; }
        public string IssuedGrz { get; set; }
        public string GrzSerie { get; set; }
        public int? GrzNumber { get; set; }
        public int GrzRegion { get; set; }
        public string GrzSerieNumber { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string SvrSerie { get; set; }
        /// <summary>
        /// CarViewForUSMTDAO casts SvrNumber to nvarchar(10) and compares it with the certificate
        /// number as text.
        /// </summary>
        public int? SvrNumber { get; set; }
        public string CurrentPsm { get; set; }
        public string IssuedSvr { get; set; }
        public string DiscardSvr { get; set; }
        public string DiscardSvrSerie { get; set; }
        public int? DiscardSvrNumber { get; set; }
        public DateTime? DiscardSvrIssueDate { get; set; }
        public string DiscardSvrIssued { get; set; }
        public string Mark { get; set; }
        public string CarName { get; set; }
        public long? Number { get; set; }
        public string Color { get; set; }
        public string WorkNumber { get; set; }
        public string OtherAxleNumbers { get; set; }
        public string AggregateDocument { get; set; }

        /// <summary>
        /// The unit numbers as shown in lists; the axle text joins the main and the other axles.
        /// </summary>
        public string WorkNumberText { get { return WorkNumber; } }
        /// <summary>
        /// Each of these returns its column unchanged, so a null number stays null in a list.
        /// </summary>
        public string EngineNumberText { get { return EngineNumber; } }
        public string TransmissionNumberText { get { return TransmissionNumber; } }
        public string MainAxleNumberText { get { return MainAxleNumber; } }
        /// <summary>
        /// Empty and null parts are skipped. For example, main "A1" with other null gives "A1";
        /// "A1" with "B2, B3" gives "A1, B2, B3"; both empty gives an empty string, not null.
        /// </summary>
        public string AllAxleNumbersText { get { return String.Join(", ", new[] { MainAxleNumber, OtherAxleNumbers }.Where(x => !String.IsNullOrEmpty(x))); } }
        public string OwnershipDocument { get; set; }
        public string Note { get; set; }
    }
}
