namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the plate re-issue report.
    /// </summary>
    public partial class ReissueGRZView
    {
        public long Id { get; set; }
    }
}
