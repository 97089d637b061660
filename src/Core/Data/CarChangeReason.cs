namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Reason for a change of car data.
    /// </summary>
    public partial class CarChangeReason
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
