namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Link of an operation to its charge (UIN) in the state payment system GIS GMP.
    /// </summary>
    public partial class GISGMPChargeReference
    {
        public long Id { get; set; }
        public long Operation_Id { get; set; }
        public virtual DAL.Registration.Operation Operation { get; set; }
        public long Charge_Id { get; set; }
    }
}
