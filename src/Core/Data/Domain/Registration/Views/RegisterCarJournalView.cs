/*
 * Flat journal row that joins a car's identity, its issued and discarded documents, its unit
 * numbers, its owner and its inspectorates. It also carries the registration date and the dates of
 * later events.
 */
using System;

namespace IS.DaldeNia.Core.Data.Domain.Registration.Views
{
    /// <summary>
    /// Row of the car registration journal: a car as it stood on a date.
    /// </summary>
    public partial class RegisterCarJournalView
    {
        public long Id { get; set; }
        /// <summary>
        /// Number is nullable, unlike Id, so a row may have no number.
        /// </summary>
        public long? Number { get; set; }
        public string Mark { get; set; }
        public string CarName { get; set; }
        public string Color { get; set; }
        public string IssuedGrz { get; set; }
        /// <summary>
        /// PSM and SVR each have both an issued and a discarded string, so one row can show both
        /// documents.
        /// </summary>
        public string IssuedPsm { get; set; }
        public string DiscardPsm { get; set; }
        public string IssuedSvr { get; set; }
        public string DiscardSvr { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string PersonName { get; set; }
        public string PersonAddress { get; set; }
        public string PersonGroupName { get; set; }
        public string AggregateDocument { get; set; }
        public string OwnershipDocument { get; set; }
        public string SpecialNotes { get; set; }
        public string SvrNotes { get; set; }
        public DateTime RegistrationDate { get; set; }
        /// <summary>
        /// RegistrationDate is required, while ChangeDate and DeregistrationDate are nullable. A
        /// row can therefore have a registration with no change or deregistration.
        /// </summary>
        public DateTime? ChangeDate { get; set; }
        public DateTime? DeregistrationDate { get; set; }
        public long Person_Id { get; set; }
        /// <summary>
        /// Inspectorate_Id and RegisteredInspectorate_Id are separate columns, so a filter must
        /// pick the one it means.
        /// </summary>
        public long Inspectorate_Id { get; set; }
        public long RegisteredInspectorate_Id { get; set; }
    }
}
