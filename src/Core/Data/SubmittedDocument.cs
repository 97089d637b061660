namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Document the applicant submitted for an operation.
    /// </summary>
    public partial class SubmittedDocument
    {
        public long Id { get; set; }
        public virtual DAL.Registration.Operation Operation { get; set; }
    }
}
