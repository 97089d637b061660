namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Engine type.
    /// </summary>
    public partial class EngineType
    {
        public long Id { get; set; }
    }
}
