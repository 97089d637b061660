/*
 * Extends the shared operation with the pledge details. These are the mortgage company, a series
 * and number for each side, and an identity document type for the empowered representative of each
 * side. It also holds the pledged cars and any removals of the pledge.
 */
using System.Collections.Generic;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Pledge of cars: the owner (the operation's person) is the depositor, a mortgage company the mortgagee.
    /// </summary>
    public partial class MortgageOperation : DAL.Registration.Operation
    {
        public long? Mortgagee_Id { get; set; }
        public virtual MortgageCompany Mortgagee { get; set; }
        public long? MortgageeEmpoweredIdentityDocumentType_Id { get; set; }
        public virtual IdentityDocumentType MortgageeEmpoweredIdentityDocumentType { get; set; }
        public long? DepositorEmpoweredIdentityDocumentType_Id { get; set; }
        public virtual IdentityDocumentType DepositorEmpoweredIdentityDocumentType { get; set; }
        public string MortgageeSerie { get; set; }
        public int? MortgageeNumber { get; set; }
        public string DepositorSerie { get; set; }
        public int? DepositorNumber { get; set; }
        /// <summary>
        /// Both collections start as empty lists, so cars or removals can be added to a new pledge
        /// without a null check.
        /// </summary>
        public virtual ICollection<MortgageRemoval> MortgageRemoval { get; set; } = new List<MortgageRemoval>();
        public virtual ICollection<MortgagedCar> MortgagedCar { get; set; } = new List<MortgagedCar>();
    }
}
