namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the registration and deregistration statistics by month or year.
    /// </summary>
    public partial class CarOperationDiagramMonthView
    {
        public int Month { get; set; }
        public int Year { get; set; }
        public int TotalCount { get; set; }
    }
}
