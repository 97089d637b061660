namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Regional dashboard: the car statistics of a year (counts and engine power in hp); the sums are null when there is no car.
    /// </summary>
    public partial class R02DashboardCarStatisticByYear
    {
        public int RegisteredCount { get; set; }
        public int? CheckupFromRegisteredCount { get; set; }
        public int? ArrestedFromRegisteredCount { get; set; }
        public int? InExploitationCount { get; set; }
        public int? Older10YearsCount { get; set; }
        public decimal? EnginePowerLSTotal { get; set; }
        public decimal? CheckupFromRegisteredEnginePowerLS { get; set; }
        public decimal? ArrestedFromRegisteredEnginePowerLS { get; set; }
        public decimal? InExploitationEnginePowerLS { get; set; }
    }
}
