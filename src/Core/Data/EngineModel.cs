namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Engine model of a mark, with its power (kW and hp) and volume.
    /// </summary>
    public partial class EngineModel
    {
        public long Id { get; set; }
        public long Mark_Id { get; set; }
        public string Name { get; set; }
        public decimal? PowerKW { get; set; }
        public decimal? PowerLS { get; set; }
        public decimal? Volume { get; set; }
    }
}
