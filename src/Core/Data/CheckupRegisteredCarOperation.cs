namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Checkup (technical inspection) of a registered car, made on a car operation; the series and
    /// number come from its checkup document, and the _Cache columns keep the person and portal
    /// statement of the operation for the statement searches.
    /// </summary>
    public partial class CheckupRegisteredCarOperation : DAL.Registration.Operation
    {
        public long? CarOperation_Id { get; set; }
        public virtual CarOperation CarOperation { get; set; }
        public virtual CheckupResult CheckupResult { get; set; }
        public string CheckupSerie { get; set; }
        public int? CheckupNumber { get; set; }
        public string CheckupResultNote { get; set; }
        public string NumberOfAct { get; set; }
        public string SpecialMarks { get; set; }
        public long? Person_Id_Cache { get; set; }
        public string EPGUStatement_Id_Cache { get; set; }
    }
}
