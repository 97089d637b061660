namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Natural person, with the identity document.
    /// </summary>
    public partial class PhysicalPerson : Person
    {
        public long IdentityDocumentType_Id { get; set; }
        public string IdentityDocumentNumber { get; set; }
    }
}
