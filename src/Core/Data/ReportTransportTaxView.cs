using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportTransportTax: a machine on the register in a period with its owner and its transport tax.
    /// </summary>
    public partial class ReportTransportTaxView
    {
        public long Car_Id { get; set; }
        public string OwnerName { get; set; }
        public string Inn { get; set; }
        public string IssuedGrz { get; set; }
        public string Mark { get; set; }
        public decimal? EnginePowerLS { get; set; }
        public decimal? Rate { get; set; }
        public decimal TaxSum { get; set; }
    }
}
