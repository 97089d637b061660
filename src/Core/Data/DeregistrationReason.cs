namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Reason for a deregistration.
    /// </summary>
    public partial class DeregistrationReason
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
