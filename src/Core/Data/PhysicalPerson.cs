/*
 * Adds to the shared person record what a natural person needs: the identity document type and
 * number, the split name, and a nullable birth date.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Natural person, with the identity document.
    /// </summary>
    public partial class PhysicalPerson : Person
    {
        public long IdentityDocumentType_Id { get; set; }
        public string IdentityDocumentNumber { get; set; }
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public DateTime? BirthDate { get; set; }
    }
}
