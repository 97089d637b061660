using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the protocol report of the tax service (fnReportCarImnsProtocol): a record sent to IMNS with the answer imported for it.
    /// </summary>
    public partial class CarImnsViewError
    {
        public long Id { get; set; }
        public Guid? Document_Id { get; set; }
        public string FileName { get; set; }
        public DateTime? ImnsExportDate { get; set; }
        public DateTime? DateOperation { get; set; }
        public DateTime? DateAccept { get; set; }
        public DateTime? DateImportProtocol { get; set; }
        public string Error { get; set; }
        public bool IsErrorCorrected { get; set; }
        public long? Car_Id { get; set; }
        public long? OperationType_Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public int? InspectorateCode { get; set; }
        public string VIN { get; set; }
        public string WorkNumber { get; set; }
        public string IssuedGrz { get; set; }
        public string PersonName { get; set; }
        public bool IsChecked { get; set; }
    }
}
