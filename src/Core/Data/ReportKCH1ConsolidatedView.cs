/*
 * Holds one row of the consolidated form as settable properties and computes nothing itself. Every
 * figure is a non-nullable int, so a freshly built row has all figures at 0; only InspectorateCode
 * can be null, and the two names are strings with no default.
 */
namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the consolidated KCH-1 form (fnReportKCH1Consolidated*): the checkups of an inspectorate (or of an owner's district in it) by form row and column.
    /// </summary>
    public partial class ReportKCH1ConsolidatedView
    {
        /// <summary>
        /// Nullable, unlike the counts, so a row can come without an inspectorate code.
        /// </summary>
        public int? InspectorateCode { get; set; }
        public string InspectorateName { get; set; }
        public string AddressObjectName { get; set; }
        public int TempNumber { get; set; }
        /// <summary>
        /// Figures come in threes named Row&lt;group&gt;&lt;column&gt;, with columns 1 to 3, for
        /// the groups Total, Sam, S and 1 to 9; a group is read across its three properties.
        /// </summary>
        public int RowTotal1 { get; set; }
        public int RowTotal2 { get; set; }
        public int RowTotal3 { get; set; }
        public int RowSam1 { get; set; }
        public int RowSam2 { get; set; }
        public int RowSam3 { get; set; }
        public int RowS1 { get; set; }
        public int RowS2 { get; set; }
        public int RowS3 { get; set; }
        public int Row11 { get; set; }
        public int Row12 { get; set; }
        public int Row13 { get; set; }
        public int Row21 { get; set; }
        public int Row22 { get; set; }
        public int Row23 { get; set; }
        public int Row31 { get; set; }
        public int Row32 { get; set; }
        public int Row33 { get; set; }
        public int Row41 { get; set; }
        public int Row42 { get; set; }
        public int Row43 { get; set; }
        public int Row51 { get; set; }
        public int Row52 { get; set; }
        public int Row53 { get; set; }
        public int Row61 { get; set; }
        public int Row62 { get; set; }
        public int Row63 { get; set; }
        public int Row71 { get; set; }
        public int Row72 { get; set; }
        public int Row73 { get; set; }
        public int Row81 { get; set; }
        public int Row82 { get; set; }
        public int Row83 { get; set; }
        public int Row91 { get; set; }
        public int Row92 { get; set; }
        public int Row93 { get; set; }
    }
}
