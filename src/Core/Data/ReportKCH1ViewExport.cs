namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Year-to-date KCH-1 figures for export: the first three rows of fnReportKCH1Sub over all machines and owners.
    /// </summary>
    public partial class ReportKCH1ViewExport
    {
        public int Row1 { get; set; }
        public int Row2 { get; set; }
        public int Row3 { get; set; }
    }
}
