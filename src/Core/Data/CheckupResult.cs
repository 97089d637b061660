namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Result of a checkup.
    /// </summary>
    public partial class CheckupResult
    {
        public long Id { get; set; }
    }
}
