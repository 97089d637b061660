using System.ComponentModel.DataAnnotations.Schema;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Checkup of a temporarily registered car; the series and number come from its checkup document.
    /// </summary>
    public partial class CheckupTempRegistrationCarOperation : DAL.Registration.Operation
    {
        public long TempRegistrationOperation_Id { get; set; }
        public virtual TempRegistrationOperation TempRegistrationOperation { get; set; }
        public virtual CheckupResult CheckupResult { get; set; }
        public string CheckupSerie { get; set; }
        public int? CheckupNumber { get; set; }
        public string CheckupResultNote { get; set; }
        public string NumberOfAct { get; set; }
        public string SpecialMarks { get; set; }

        /// <summary>
        /// The checkup certificate and the act of the checkup, when they are read with it.
        /// </summary>
        [NotMapped]
        public OperationSpecialDocument LastCertificate { get; set; }
        [NotMapped]
        public OperationSpecialDocument LastAct { get; set; }
    }
}
