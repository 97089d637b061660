namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the car export feed vwCarExport; UpdateTimestamp grows with every change of the car.
    /// </summary>
    public partial class CarExportView
    {
        public long Id { get; set; }
        public long UpdateTimestamp { get; set; }
    }
}
