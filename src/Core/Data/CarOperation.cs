namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Registration of a car or a change of its data, with the documents issued for it.
    /// </summary>
    public partial class CarOperation : DAL.Registration.Operation
    {
        public long? Car_Id { get; set; }
        public virtual Car Car { get; set; }
        public string WorkNumber { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string SvrSerie { get; set; }
        public int? SvrNumber { get; set; }
    }
}
