namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Note attached to a checkup result.
    /// </summary>
    public partial class CheckupResultForNote
    {
        public long Id { get; set; }
        public long CheckupResult_Id { get; set; }
    }
}
