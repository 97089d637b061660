namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the yearly checkup report: an owner (Id) and the number of checkups of the owner's cars.
    /// </summary>
    public partial class ReportCheckupByOwner
    {
        public long Id { get; set; }
        public int CheckupCount { get; set; }
    }
}
