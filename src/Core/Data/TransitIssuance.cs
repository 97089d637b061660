namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Issuance of a transit plate for a deregistered car, with the plate's series, number and code
    /// copied from its special document.
    /// </summary>
    public partial class TransitIssuance : DAL.Registration.Operation
    {
        public long CarDeregistrationOperation_Id { get; set; }
        public virtual MarkOriginFactory MarkOriginFactory { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string TransitSerie { get; set; }
        public int? TransitNumber { get; set; }
        public string TransitCode { get; set; }
    }
}
