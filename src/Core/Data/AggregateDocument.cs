namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Document of a car aggregate (unit) in a car operation: issued, or shown by the owner.
    /// </summary>
    public partial class AggregateDocument
    {
        public long Id { get; set; }
        public virtual CarOperation CarOperation { get; set; }
        public virtual AggregateType AggregateType { get; set; }
        public bool IsShown { get; set; }
    }
}
