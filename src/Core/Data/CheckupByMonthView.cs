namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportCheckupByMonth / ByYear: the checkups of a month or year.
    /// </summary>
    public partial class CheckupByMonthView
    {
        public int Month { get; set; }
        public int Year { get; set; }
        public int CheckupCar { get; set; }
        public int CheckupForOtherInsp { get; set; }
    }
}
