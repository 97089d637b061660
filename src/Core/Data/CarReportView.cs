/*
 * Holds one row of the car reports. First come the grouping columns (inspectorate, name, address
 * object, owner group and owner type), then one count per machine subkind, then per-kind counts
 * and a total. All members are plain auto-properties with no logic. Each figure stays exactly as
 * the report function returned it.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the car reports (fnReportCarByOwner, fnReportCarByOwner77, fnReportCarByGroupOwner, fnReportCarByInspectorateAndGroupOwnerDetailed, fnReportCarByAddress, fnReportCarByInspectorate): the machines on the register on a date, counted by kind.
    /// </summary>
    public partial class CarReportView
    {
        /// <summary>
        /// The inspectorate columns are nullable, unlike the count columns, so a row may carry no
        /// inspectorate.
        /// </summary>
        public long? Inspectorate_Id { get; set; }
        public int? InspectorateCode { get; set; }
        public string InspectorateName { get; set; }
        public string Name { get; set; }
        public string AddressObjectName { get; set; }
        /// <summary>
        /// AddressObjectLevel and the counts are non-nullable ints, while the other grouping
        /// columns may be null.
        /// </summary>
        public int AddressObjectLevel { get; set; }
        public string PersonGroupName { get; set; }
        public string OwnerType { get; set; }
        public bool IsNot1KCH { get; set; }
        public DateTime? NextCheckupDate { get; set; }
        public int PersonCount { get; set; }
        /// <summary>
        /// The subkind counts run from here to OtherOtherCount. Their names start with the kind
        /// whose count comes later.
        /// </summary>
        public int TractorTractorWheeledCount { get; set; }
        public int TractorTractorCaterpillarCount { get; set; }
        public int TractorMiniTractorCount { get; set; }
        public int RoadBuildingRoadBuildingCount { get; set; }
        public int RoadBuildingIndustrialCount { get; set; }
        public int AgriculturalGrainCombineCount { get; set; }
        public int AgriculturalFoodCombineCount { get; set; }
        public int AgriculturalOtherCombineCount { get; set; }
        public int AgriculturalMowCount { get; set; }
        public int OtherAutoloaderCount { get; set; }
        public int OtherKvadroCount { get; set; }
        public int OtherMotoCount { get; set; }
        public int OtherSnowmobileCount { get; set; }
        public int OtherSelfmadeCount { get; set; }
        public int OtherOtherCount { get; set; }
        public int TrailerCount { get; set; }
        /// <summary>
        /// Nothing in this class adds the subkind counts into these kind counts or into TotalCount;
        /// all are read as returned.
        /// </summary>
        public int CarCount { get; set; }
        public int TractorCount { get; set; }
        public int RoadBuildingCount { get; set; }
        public int AgriculturalCount { get; set; }
        public int OtherCount { get; set; }
        public int TotalCount { get; set; }
    }
}
