namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Inspectorate (regional office); Code 0 stands for all inspectorates.
    /// </summary>
    public partial class Inspectorate
    {
        public long Id { get; set; }
        public int Code { get; set; }
        public int RegionCode { get; set; }
        public string Name { get; set; }
    }
}
