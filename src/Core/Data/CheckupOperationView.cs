/*
 * One row shape serves all three checkup views. The nullable Car_Id, CarOperation_Id and
 * TempRegistration_Id leave room for either kind of checkup, and IsTempRegistration tells the two
 * kinds apart.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the checkup views vwCheckupOperation, vwCheckupOperationRegister and vwCheckupOperationTemp: a checkup of a registered car or of a temporary registration.
    /// </summary>
    public partial class CheckupOperationView
    {
        public long Id { get; set; }
        public long Operation_Id { get; set; }
        public long OperationType_Id { get; set; }
        /// <summary>
        /// Unlike the other ids, CheckupResultId is nullable, so a row can exist without a result.
        /// </summary>
        public long? CheckupResultId { get; set; }
        public string OperationTypeName { get; set; }
        public string ActSerieNumber { get; set; }
        public string NumberOfAct { get; set; }
        public string Note { get; set; }
        public string SpecialMarks { get; set; }
        public string ResultName { get; set; }
        public string InspectorName { get; set; }
        public string CheckupPerformedInspectorName { get; set; }
        public long Inspectorate_Id { get; set; }
        public int InspectorateCode { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? NextCheckupDate { get; set; }
        public string SpecialDocumentSerie { get; set; }
        public int? SpecialDocumentNumber { get; set; }
        public string CheckupSerie { get; set; }
        public int? CheckupNumber { get; set; }
        public string CheckupNumberOfAct { get; set; }
        public long? Car_Id { get; set; }
        public long? CarOperation_Id { get; set; }
        public long? TempRegistration_Id { get; set; }
        public bool IsTempRegistration { get; set; }
        public bool IsCheckupForOtherInsp { get; set; }
        public string Grz { get; set; }
        public string WorkNumber { get; set; }
        public long? PersonNumber { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// IsChecked has no storage of its own and reads and writes IsSelected. Setting either one
        /// changes the other, so code bound to either name sees the same selection.
        /// </summary>
        public bool IsChecked { get { return IsSelected; } set { IsSelected = value; } }
        /// <summary>
        /// These hold whole special-document objects rather than ids. They stay null unless code
        /// assigns them.
        /// </summary>
        public OperationSpecialDocument LastCertificate { get; set; }
        public OperationSpecialDocument LastAct { get; set; }
    }
}
