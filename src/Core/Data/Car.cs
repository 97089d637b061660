namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Car (self-propelled machine or trailer).
    /// </summary>
    public partial class Car
    {
        public long Id { get; set; }
        public int? IssueYear { get; set; }
    }
}
