namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the KCH-1 form: the figures of one form row (fnReportKCH1Sub, fnReportKCH1NewSub, fnReportKCH1NewDetailedSub, fnReportKCH1ByInspectorate).
    /// </summary>
    public partial class ReportKCH1View
    {
        public int RowNumber { get; set; }
        public int? InspectorateCode { get; set; }
        public string InspectorateName { get; set; }
        public int PersonCount { get; set; }
        public int Row1 { get; set; }
        public int Row2 { get; set; }
        public int Row3 { get; set; }
        public int Row4 { get; set; }
        public int Row5 { get; set; }
        public int Row6 { get; set; }
        public int Row7 { get; set; }

        public ReportKCH1View() { }

        /// <summary>
        /// The figures of source on the form row rowNumber.
        /// </summary>
        public ReportKCH1View(int rowNumber, ReportKCH1View source)
        {
            RowNumber = rowNumber;
            InspectorateCode = source.InspectorateCode;
            InspectorateName = source.InspectorateName;
            PersonCount = source.PersonCount;
            Row1 = source.Row1;
            Row2 = source.Row2;
            Row3 = source.Row3;
            Row4 = source.Row4;
            Row5 = source.Row5;
            Row6 = source.Row6;
            Row7 = source.Row7;
        }
    }
}
