/*
 * Holds one flat report row: the machine fields first, then the owner's fields, with those of a
 * person (names, sex, birth, SNILS) and those of an organisation (OGRN, KPP) side by side. Every
 * field but Car_Id is nullable, so a row carries whatever part of the owner data exists.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of fnReportCarSupervision: a machine registered in a period, with its owner.
    /// </summary>
    public partial class SupervisionCarRegisterView
    {
        public long Car_Id { get; set; }
        public string Mark { get; set; }
        public string CarName { get; set; }
        public string WorkNumber { get; set; }
        public string IssuedGrz { get; set; }
        public int? IssueYear { get; set; }
        /// <summary>
        /// This is the machine's own registration date; RegistrationDate further down sits among
        /// the owner's fields.
        /// </summary>
        public DateTime? CarRegistrationDate { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public string Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public string BirthPlace { get; set; }
        public string Snils { get; set; }
        public string Citizenship { get; set; }
        public string INN { get; set; }
        public string Ogrn { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string RegistrationPlace { get; set; }
        public string AddresPerson { get; set; }
        public string FactualAdres { get; set; }
        public string Kpp { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PersonGroupName { get; set; }
        public DateTime? LastDateEditPerson { get; set; }
    }
}
