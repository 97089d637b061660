namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Regional dashboard: the checkups of this year.
    /// </summary>
    public partial class R02DashboardCheckupByInspectorateView
    {
        public int CheckupCount { get; set; }
    }
}
