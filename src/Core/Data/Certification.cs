using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Certification (attestation) of a person, created on CreationDate by an inspectorate.
    /// </summary>
    public partial class Certification
    {
        public long Id { get; set; }
        public DateTime CreationDate { get; set; }
        public virtual Person Person { get; set; }
        public virtual Inspectorate Inspectorate { get; set; }
    }
}
