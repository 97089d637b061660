/*
 * Checks the lookup DAOs for insurance, leasing and mortgage companies, for temporary-registration
 * owners, and for attraction OSAGO policies with their scans. The constructor gives the current
 * inspectorate region code 50 and stores another with code 12 and region 77, so GetAll(50, 45)
 * picks out the current one. Each test stores rows of both inspectorates, some inactive, and
 * checks listing, lookup by name, and deactivation or deletion with commit, reading the outcome
 * back through a new UnitOfWork(false).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class CompanyTests : DatabaseTest
    {
        /// <summary>
        /// Message the deactivate methods are expected to give for an id with no row.
        /// </summary>
        private const string CannotDelete = "Невозможно удалить запись. Вероятно, запись используется другими таблицами.";
        private readonly Inspectorate other;

        public CompanyTests()
        {
            // Pairs with the current inspectorate's code 45 in the GetAll(50, 45) calls; region 77
            // keeps the other inspectorate's rows out.
            Current.Inspectorate.RegionCode = 50;
            other = Store(new Inspectorate { Code = 12, RegionCode = 77 });
        }

        private static BaseQueryParam Param(long? inspectorate_Id)
        {
            return new BaseQueryParam { inspectorate_Id = inspectorate_Id };
        }

        [Fact]
        public void InsuranceCompany_lists_lookups_and_deactivation()
        {
            var own = Store(new InsuranceCompany { Name = "Ингосстрах", IsActive = true, Inspectorate = Current.Inspectorate });
            Store(new InsuranceCompany { Name = "Ингосстрах", IsActive = true, Inspectorate = other });
            Store(new InsuranceCompany { Name = "Закрытая", IsActive = false, Inspectorate = Current.Inspectorate });
            var dao = new InsuranceCompanyDAO(new UnitOfWork(false));

            // Every list leaves out the inactive company and the same-named one of the other
            // inspectorate.
            Assert.Equal(new[] { own.Id }, dao.GetAll(Current.Inspectorate_Id).Select(x => x.Id));
            Assert.Equal(new[] { own.Id }, dao.GetAll(50, 45).Select(x => x.Id));
            Assert.Equal(new[] { own.Id }, dao.GetAll(Param(Current.Inspectorate_Id)).Select(x => x.Id));
            // GetForMpgu is expected to give the name once, although active companies of that name
            // exist in both inspectorates.
            Assert.Equal(new[] { "Ингосстрах" }, dao.GetForMpgu().Select(x => x.Name));
            Assert.Equal(own.Id, dao.GetByName("Ингосстрах", Current.Inspectorate_Id).Id);
            Assert.Null(dao.GetByName("Закрытая", Current.Inspectorate_Id));

            dao.DiactivateAndCommit(own.Id);

            // After deactivation the list is empty; an unknown id throws ApplicationException with
            // the fixed message and keeps the cause as inner exception.
            Assert.Empty(new InsuranceCompanyDAO(new UnitOfWork(false)).GetAll(Current.Inspectorate_Id));
            var error = Assert.Throws<ApplicationException>(() => dao.DiactivateAndCommit(-1));
            Assert.Equal(CannotDelete, error.Message);
            Assert.NotNull(error.InnerException);
        }

        [Fact]
        public void LeasingCompany_lists_pages_with_dynamic_filters_and_deactivates()
        {
            foreach (var name in new[] { "Лизинг-3", "Лизинг-1", "Агро", "Лизинг-2" })
                Store(new LeasingCompany { Name = name, IsActive = true, Inspectorate = Current.Inspectorate });
            var closed = Store(new LeasingCompany { Name = "Лизинг-0", IsActive = false, Inspectorate = Current.Inspectorate });
            Store(new LeasingCompany { Name = "Лизинг-9", IsActive = true, Inspectorate = other });
            var dao = new LeasingCompanyDAO(new UnitOfWork(false));

            int count;
            // Lower-case "лизинг" matches the three active names beginning "Лизинг", so count is
            // 3; inactive "Лизинг-0" and the other inspectorate's "Лизинг-9" are not counted. In
            // descending order they run Лизинг-3, Лизинг-2, Лизинг-1, and the page of two after
            // the first two rows holds only Лизинг-1, the expected result.
            var page = dao.GetAllWithPaging(Current.Inspectorate_Id, 2, 2, "Name DESC", "Name ASC",
                new Dictionary<string, SearchItem> { { "Name", new SearchItem { Value = "лизинг" } } },
                new Dictionary<string, string> { { "Name", SearchItem.Like } }, out count);

            Assert.Equal(3, count);
            Assert.Equal(new[] { "Лизинг-1" }, page.Select(x => x.Name));
            Assert.Equal(4, dao.GetAll(Current.Inspectorate_Id).Count);
            Assert.Equal(4, dao.GetAll(50, 45).Count);
            Assert.Equal(4, dao.GetAll(Param(Current.Inspectorate_Id)).Count);
            // A query parameter without an inspectorate id throws a plain Exception with this
            // message.
            Assert.Equal("Инспектор не заполнен!", Assert.Throws<Exception>(() => dao.GetAll(Param(null))).Message);
            // Lookup by name alone also finds an inactive company, unlike the insurance DAO.
            Assert.Equal(closed.Id, dao.GetByName("Лизинг-0").Id);

            dao.DiactivateAndCommit(dao.GetByName("Агро").Id);

            Assert.Equal(3, new LeasingCompanyDAO(new UnitOfWork(false)).GetAll(Current.Inspectorate_Id).Count);
            Assert.Equal(CannotDelete, Assert.Throws<ApplicationException>(() => dao.DiactivateAndCommit(-1)).Message);
        }

        [Fact]
        public void MortgageCompany_lists_lookups_and_deactivation()
        {
            var bank = Store(new MortgageCompany { Name = "Банк", IsActive = true, Inspectorate = Current.Inspectorate });
            var closed = Store(new MortgageCompany { Name = "Старый банк", IsActive = false, Inspectorate = Current.Inspectorate });
            Store(new MortgageCompany { Name = "Банк", IsActive = true, Inspectorate = other });
            var dao = new MortgageCompanyDAO(new UnitOfWork(false));

            // GetAll by id or by region and code gives only the active bank, while GetAll with a
            // query parameter includes the inactive one too.
            Assert.Equal(new[] { bank.Id }, dao.GetAll(Current.Inspectorate_Id).Select(x => x.Id));
            Assert.Equal(new[] { bank.Id }, dao.GetAll(50, 45).Select(x => x.Id));
            Assert.Equal(new[] { bank.Id, closed.Id }, dao.GetAll(Param(Current.Inspectorate_Id)).Select(x => x.Id).OrderBy(x => x));
            // The inactive bank is found by name; an unknown name gives null.
            Assert.Equal(closed.Id, dao.GetByName("Старый банк").Id);
            Assert.Null(dao.GetByName("Нет такого"));

            dao.DeactivateAndCommit(bank.Id);

            Assert.Empty(new MortgageCompanyDAO(new UnitOfWork(false)).GetAll(Current.Inspectorate_Id));
            Assert.Equal(CannotDelete, Assert.Throws<ApplicationException>(() => dao.DeactivateAndCommit(-1)).Message);
        }

        [Fact]
        public void TempRegistrationOwner_lists_finds_by_name_and_address_and_deactivates()
        {
            var owner = Store(new TempRegistrationOwner { Name = "ООО Поле", Address = "Тверь", IsActive = true, Inspectorate = Current.Inspectorate });
            Store(new TempRegistrationOwner { Name = "ООО Поле", Address = "Тверь", IsActive = true, Inspectorate = other });
            Store(new TempRegistrationOwner { Name = "ООО Луг", Address = "Клин", IsActive = false, Inspectorate = Current.Inspectorate });
            var dao = new TempRegistrationOwnerDAO(new UnitOfWork(false));

            Assert.Equal(new[] { owner.Id }, dao.GetAll(Current.Inspectorate_Id).Select(x => x.Id));
            Assert.Equal(new[] { owner.Id }, dao.GetAll(Param(Current.Inspectorate_Id)).Select(x => x.Id));
            // A match needs both name and address: the right name with another address, and the
            // inactive owner with its own name and address, both give null.
            Assert.Equal(owner.Id, dao.GetTempRegistrationOwnerByNameAndInspectorate("ООО Поле", "Тверь", Current.Inspectorate_Id).Id);
            Assert.Null(dao.GetTempRegistrationOwnerByNameAndInspectorate("ООО Поле", "Клин", Current.Inspectorate_Id));
            Assert.Null(dao.GetTempRegistrationOwnerByNameAndInspectorate("ООО Луг", "Клин", Current.Inspectorate_Id));

            dao.DiactivateAndCommit(owner.Id);

            Assert.Empty(new TempRegistrationOwnerDAO(new UnitOfWork(false)).GetAll(Current.Inspectorate_Id));
            Assert.Equal(CannotDelete, Assert.Throws<ApplicationException>(() => dao.DiactivateAndCommit(-1)).Message);
        }

        [Fact]
        public void OsagoAttraction_lists_the_policies_of_an_attraction_and_deletes_one_with_its_scans()
        {
            var insurer = Store(new InsuranceCompany { Name = "Ингосстрах", IsActive = true, Inspectorate = Current.Inspectorate });
            var ride = Store(new Attraction());
            var policy = Store(new OsagoAttraction { Attraction = ride, InsuranceCompany = insurer });
            var kept = Store(new OsagoAttraction { Attraction = ride, InsuranceCompany = insurer });
            Store(new OsagoAttraction { Attraction = Store(new Attraction()), InsuranceCompany = insurer });
            Store(new Photocopy { Object_Id = policy.Id, ObjectType = "OsagoAttraction" });
            var otherScan = Store(new Photocopy { Object_Id = policy.Id, ObjectType = "Osago" });
            var dao = new OsagoAttractionDAO(new UnitOfWork(false));

            var policies = dao.Get(ride.Id);
            Assert.Equal(new[] { policy.Id, kept.Id }, policies.Select(x => x.Id).OrderBy(x => x));
            Assert.All(policies, x => Assert.Equal("Ингосстрах", x.InsuranceCompany.Name));

            // Expected to delete the policy with the Photocopy rows whose Object_Id is its id and
            // whose ObjectType is "OsagoAttraction"; the scan with the same Object_Id but
            // ObjectType "Osago" stays.
            dao.DeleteAndCommit(policy.Id);

            var check = new UnitOfWork(false);
            Assert.Equal(new[] { kept.Id }, new OsagoAttractionDAO(check).Get(ride.Id).Select(x => x.Id));
            Assert.Equal(new[] { otherScan.Id }, check.DbSet<Photocopy>().Select(x => x.Id));
            // An unknown id throws a plain Exception with this fixed message.
            Assert.Equal("Ошибка в методе DeleteAndCommit; ", Assert.Throws<Exception>(() => dao.DeleteAndCommit(-1)).Message);
        }
    }
}
