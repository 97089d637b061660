namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Car type.
    /// </summary>
    public partial class CarType
    {
        public long Id { get; set; }
    }
}
