namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Setting of the region, by its number.
    /// </summary>
    public partial class RegionOption
    {
        public long Id { get; set; }
        public string Value { get; set; }
    }
}
