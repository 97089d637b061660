using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the certification register view vwCertification.
    /// </summary>
    public partial class CertificationView
    {
        public long Id { get; set; }
        public long Inspectorate_Id { get; set; }
        public int InspectorateCode { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
