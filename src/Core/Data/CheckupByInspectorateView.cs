namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportCheckupByInspectorate: the checkups of an inspectorate in a period.
    /// </summary>
    public partial class CheckupByInspectorateView
    {
        public int? InspectorateCode { get; set; }
        public string InspectorateName { get; set; }
        public int CheckupCar { get; set; }
        public int CheckupForOtherInsp { get; set; }
    }
}
