namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Blank form (special document) used in an operation, with its type and purpose.
    /// </summary>
    public partial class OperationSpecialDocument
    {
        public long Id { get; set; }
        public virtual DAL.Registration.Operation Operation { get; set; }
        public virtual SpecialDocument SpecialDocument { get; set; }
        public long? SpecialDocumentType_Id { get; set; }
        public virtual SpecialDocumentType SpecialDocumentType { get; set; }
        public long? OperationSpecialDocumentPurpose_Id { get; set; }
        public virtual OperationSpecialDocumentPurpose OperationSpecialDocumentPurpose { get; set; }
    }
}
