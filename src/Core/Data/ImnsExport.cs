using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Record of a car operation exported to the tax service (IMNS), with the errors its protocol returned.
    /// </summary>
    public partial class ImnsExport
    {
        public long Id { get; set; }
        public long? CarOperation_Id { get; set; }
        public virtual Inspector Inspector { get; set; }
        public DateTime? ImnsExportDate { get; set; }
        public string FileName { get; set; }
        public Guid? Document_Id { get; set; }
        public DateTime? DateOperation { get; set; }
        public DateTime? DateAccept { get; set; }
        public DateTime? DateImportProtocol { get; set; }
        public string Error { get; set; }
        public bool IsErrorCorrected { get; set; }
    }
}
