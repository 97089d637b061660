namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of a car aggregate (unit).
    /// </summary>
    public partial class AggregateType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
