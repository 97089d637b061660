/*
 * Checks the certification DAOs: reading one with its person, the register by inspectorate and
 * creation date, and paging and reporting through the view web DAO. The constructor stores march
 * and april of the current inspectorate, whose code the asserts expect to be 45, and foreign of a
 * second inspectorate with code 12, created between them; only march has a person.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class CertificationTests : DatabaseTest
    {
        private readonly Inspectorate other;
        private readonly Certification march;
        private readonly Certification april;
        private readonly Certification foreign;

        public CertificationTests()
        {
            other = Store(new Inspectorate { Code = 12 });
            march = Store(new Certification { CreationDate = new DateTime(2026, 3, 10, 15, 30, 0), Inspectorate = Current.Inspectorate, Person = Store(new Person()) });
            april = Store(new Certification { CreationDate = new DateTime(2026, 4, 1, 9, 0, 0), Inspectorate = Current.Inspectorate });
            foreign = Store(new Certification { CreationDate = new DateTime(2026, 3, 20), Inspectorate = other });
        }

        [Fact]
        public void Certification_is_read_with_its_person_through_the_web_DAO()
        {
            var loaded = new CertificationWebDAO(new UnitOfWork(false)).GetById(march.Id);

            Assert.Equal(march.Person.Id, loaded.Person.Id);
        }

        [Fact]
        public void CertificationView_register_by_inspectorate_and_by_creation_date()
        {
            var dao = new CertificationViewDAO(Uow);

            Assert.Equal(new[] { march.Id, april.Id }, dao.GetRegisterCertification(Current.Inspectorate).Select(x => x.Id).OrderBy(x => x));
            Assert.Equal(3, dao.GetRegisterCertification(null).Count);
            // Start and end both on march's day still find march, created in the afternoon, so the
            // end date takes in later times of that day.
            Assert.Equal(new[] { march.Id }, dao.GetRegisterCertificationByDate(Current.Inspectorate, new DateTime(2026, 3, 10), new DateTime(2026, 3, 10)).Select(x => x.Id));
            // A null inspectorate and a null start drop both filters; only april, after the end
            // date, is left out.
            Assert.Equal(new[] { march.Id, foreign.Id }, dao.GetRegisterCertificationByDate(null, null, new DateTime(2026, 3, 31)).Select(x => x.Id).OrderBy(x => x));
            Assert.Null(dao.Create());
        }

        [Fact]
        public void CertificationView_pages_from_the_first_row_and_reports_by_inspectorate_code()
        {
            var dao = new CertificationViewWebDAO(Uow);
            int count;

            var first = dao.GetWithPaging(null, new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 0, 2, "CreationDate ASC", out count, null);
            // count is written by both calls and the asserted 2 comes from this one: the current
            // inspectorate and the extra filter on code 45 leave march and april, so page 1 of
            // size 2 holds only april, while page 0 above starts from the first row.
            var own = dao.GetWithPaging(Current.Inspectorate_Id, new DateTime(2026, 3, 1), new DateTime(2026, 4, 1), 1, 2, "CreationDate ASC", out count, "AND InspectorateCode = 45");

            Assert.Equal(new[] { march.Id, foreign.Id }, first.Select(x => x.Id));
            Assert.Equal(2, count);
            Assert.Equal(new[] { april.Id }, own.Select(x => x.Id));
            // A null start gives an empty report, unlike GetRegisterCertificationByDate, where a
            // null start sets no lower bound.
            Assert.Equal(new[] { 12, 45, 45 }, dao.GetReport(null, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31)).Select(x => x.InspectorateCode));
            Assert.Empty(dao.GetReport(null, null, new DateTime(2026, 12, 31)));
        }
    }
}
