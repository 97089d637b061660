namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Regional dashboard: the registered cars of one group (issue year, owner group or category).
    /// </summary>
    public partial class R02DashboardCarByGroupView
    {
        public string GroupValue { get; set; }
        public int CarCount { get; set; }
    }
}
