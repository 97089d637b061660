using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Registration of a car or a change of its data, with the unit numbers and the documents issued
    /// for it (their series and numbers are copied from the special documents on save).
    /// </summary>
    public partial class CarOperation : DAL.Registration.Operation, ICheckNumbers
    {
        public long? Car_Id { get; set; }
        public virtual Car Car { get; set; }
        public virtual EngineType EngineType { get; set; }
        public virtual Category Category { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string OtherAxleNumbers { get; set; }
        public string EngineModelName { get; set; }
        public decimal? EnginePowerKW { get; set; }
        public decimal? EnginePowerLS { get; set; }
        public decimal? EngineVolume { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string SvrSerie { get; set; }
        public int? SvrNumber { get; set; }
        public string GrzSerie { get; set; }
        public int? GrzNumber { get; set; }
        public string GrzCode { get; set; }
        public int? SubtypeTypeGRZ { get; set; }
        public DateTime? GrzIssueDate { get; set; }
        public string ReissueGRZ { get; set; }
        public DateTime? RegistrationEndDate { get; set; }

        /// <summary>
        /// Engine power in kW rounded to two decimals, as the category rules compare it.
        /// </summary>
        [NotMapped]
        public decimal? EnginePowerKWRounded
        {
            get { return EnginePowerKW.HasValue ? Math.Round(EnginePowerKW.Value, 2) : (decimal?)null; }
        }

        public static bool IsNotAggregateNumber(string number)
        {
            return Car.IsNotAggregateNumber(number);
        }
    }
}
