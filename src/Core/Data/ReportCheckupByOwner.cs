namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the yearly checkup-by-owner report.
    /// </summary>
    public partial class ReportCheckupByOwner
    {
        public long Id { get; set; }
    }
}
