using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Record sent to the tax service, a row of vwSendItemImns.
    /// </summary>
    public partial class SendItemImnsView
    {
        public long Id { get; set; }
        public long Inspectorate_Id { get; set; }
        public DateTime? ImnsExportDate { get; set; }
    }
}
