namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportKCH1ByMonth / ByYear: the KCH-1 figures of a month or year.
    /// </summary>
    public partial class ReportKCH1MonthView
    {
        public int Month { get; set; }
        public int Year { get; set; }
        public int Row1 { get; set; }
        public int Row2 { get; set; }
        public int Row3 { get; set; }
        public int Row4 { get; set; }
        public int Row5 { get; set; }
        public int Row6 { get; set; }
        public int Row7 { get; set; }
    }
}
