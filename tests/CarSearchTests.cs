/*
 * Exercises the car register searches of CarViewWebDAO against a test database. Each test starts
 * from one owner and two cars registered two days apart with different plates, colours, marks and
 * engine power. It then adds whatever deregistration, theft, checkup or document rows it needs and
 * checks which car ids each query returns. The DatabaseTest base provides Store, Uow and Current.
 * The owner must exist before Registered runs, because every registration points at owner.Id.
 * Results go through Ids, which sorts them, so only the set of cars matters and not the order the
 * DAO returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class CarSearchTests : DatabaseTest
    {
        /// <summary>
        /// Base timestamp for every registration: first is registered on it and second two days
        /// later, so a date one day after it separates the two cars.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10, 9, 0, 0);
        /// <summary>
        /// The one person both cars are registered to; its Inn, name parts, birth date and
        /// PersonGroup_Id 1 are what the owner searches and person group filters below match on.
        /// </summary>
        private readonly PhysicalPerson owner;
        private readonly Car first;
        private readonly Car second;
        /// <summary>
        /// Shares the test's Uow, so it sees every row Store has saved.
        /// </summary>
        private readonly CarViewWebDAO dao;

        public CarSearchTests()
        {
            // PhysicalPerson needs an identity document type, so an empty IdentityDocumentType row
            // is stored inline first and only its Id is kept.
            owner = Store(new PhysicalPerson { Number = 77, Name = "Иванов Иван", Surname = "Иванов", Firstname = "Иван", BirthDate = new DateTime(1980, 1, 2), Inn = "5001",
                PersonGroup_Id = 1, District = "Клин", IdentityDocumentType_Id = Store(new IdentityDocumentType()).Id });
            // First car: plate number 77, red, 60 LS; second: plate 88, blue, two days later, 120
            // LS, so a power threshold of 100 keeps only second.
            first = Registered("W-1", 77, "Красный", March, 60);
            second = Registered("W-2", 88, "Синий", March.AddDays(2), 120);
            dao = new CarViewWebDAO(Uow);
        }

        /// <summary>
        /// Stores a car and one operation of type 8 for it; VIN is "V" plus the work number (W-1
        /// gives VW-1) and the mark name ends in the plate number (МТЗ-88), which the VIN and mark
        /// searches rely on.
        /// </summary>
        private Car Registered(string workNumber, int grz, string color, DateTime date, decimal powerLS)
        {
            var car = Store(new Car { Color = color, IssueYear = 2010, VIN = "V" + workNumber, Mark = new Mark { Name = "МТЗ-" + grz } });
            // Every registration carries plate series АВ and code 50 and ends one year after its
            // date, which the plate strings and the registration end search below depend on.
            Store(new CarOperation { OperationType_Id = 8, Car = car, OperationDate = date, Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id, WorkNumber = workNumber,
                EnginePowerLS = powerLS, GrzNumber = grz, GrzSerie = "АВ", GrzCode = "50", RegistrationEndDate = date.AddYears(1) });
            return car;
        }

        private static IEnumerable<long> Ids(IEnumerable<CarView> views)
        {
            // Car_Id.Value throws if a row has no Car_Id; sorting ascending lets expectations list
            // ids in a fixed order whatever order the DAO used.
            return views.Select(x => x.Car_Id.Value).OrderBy(x => x);
        }

        /// <summary>
        /// Wraps the long positional Get overload, naming only the filters the tests vary; every
        /// other argument is null, selectType defaults to 0 and fullArchive to true.
        /// </summary>
        private List<CarView> Search(string grz = null, int selectType = 0, List<long> personGroups = null, string markName = null, int? powerFrom = null, bool fullArchive = true, DateTime? onDate = null)
        {
            return dao.Get(null, null, markName, null, null, null, personGroups, selectType, null, null, null, null, null, null, null, null,
                grz, null, null, null, null, null, null, null, null, null, null, null, null, null, powerFrom, null, null, null, fullArchive, null, null, null, onDate);
        }

        [Fact]
        public void Register_of_an_inspectorate_now_or_on_a_date_with_its_log()
        {
            // One day after the base date only first is registered, so the inspectorate's register
            // on that date holds it alone.
            Assert.Equal(new[] { first.Id }, Ids(dao.Get(Current.Inspectorate, null, March.AddDays(1))));
            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.Get(null, null, null)));
            // A fresh inspectorate with code 0 has registered nothing, so its register is empty.
            Assert.Empty(dao.Get(Store(new Inspectorate { Code = 0 }), null, null));
            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.Get(Current.Inspectorate, null, null, true, false)));
            // With the two trailing flags set to false, true, the test expects both cars even for
            // an inspectorate with code 12 that registered neither.
            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.Get(Store(new Inspectorate { Code = 12 }), null, null, false, true)));
            int count;
            // Paged between the base date and the next day, only first falls in the range.
            Assert.Single(dao.GetWithPaging(Current.Inspectorate_Id, March, March.AddDays(1), 0, 5, null, null, out count));
            // After all the calls above exactly one LogSelect row exists, and it is tagged with
            // the RegisterCar report name.
            Assert.Equal(LogReportConsts.RegisterCar, new UnitOfWork(false).DbSet<LogSelect>().Single().RegisterName);
        }

        [Fact]
        public void Universal_search_applies_each_filter_given()
        {
            // Deregistering second three days after the base date moves it to the archive for the
            // rest of this test.
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = second, OperationDate = March.AddDays(3), Inspector_Id = Current.Inspector_Id });

            // fullArchive defaults to true, so the archived second is still returned.
            Assert.Equal(new[] { first.Id, second.Id }, Ids(Search()));
            // Plates are matched as a padded four-digit number, series and code: plate 77 is
            // written "0077 АВ 50".
            Assert.Equal(new[] { first.Id }, Ids(Search(grz: "0077 АВ 50")));
            // selectType 1 returns only the active car; selectType 2 with fullArchive false
            // returns only the archived one.
            Assert.Equal(new[] { first.Id }, Ids(Search(selectType: 1)));
            Assert.Equal(new[] { second.Id }, Ids(Search(selectType: 2, fullArchive: false)));
            Assert.Equal(new[] { first.Id }, Ids(Search(fullArchive: false)));
            // The mark filter matches part of a name: "88" finds "МТЗ-88" but not "МТЗ-77".
            Assert.Equal(new[] { second.Id }, Ids(Search(markName: "88")));
            Assert.Equal(new[] { second.Id }, Ids(Search(powerFrom: 100)));
            // The owner's group 1 is in {1, 3}, so both cars match; group list {2} matches
            // neither.
            Assert.Equal(new[] { first.Id, second.Id }, Ids(Search(personGroups: new List<long> { 1, 3 })));
            Assert.Empty(Search(personGroups: new List<long> { 2 }));
            // On a date one day after the base date second is not yet registered.
            Assert.Equal(new[] { first.Id }, Ids(Search(onDate: March.AddDays(1))));
            // With fullArchive set, at least one journalled search message ends with the archive
            // suffix.
            Assert.Contains(new UnitOfWork(false).DbSet<LogSelect>().ToList(), x => x.Message.EndsWith(", Архив"));
            int count;
            // Paged form of the same search: empty id lists, selectType 1, colour "Красный", page
            // 0 of size 5 sorted by Id; count receives the number of matches, here 1.
            var page = dao.GetWithPaging(null, null, null, new List<long>(), new List<long>(), 1, null, null, null, null, null, null, null, null,
                null, null, null, "Красный", null, null, null, null, null, null, null, null, null, null, null, null, null, null, 0, 5, "Id", out count, null, null);
            Assert.Equal(new[] { first.Id }, Ids(page));
            Assert.Equal(1, count);
            Assert.Empty(dao.GetWithPaging(null, null, null, new List<long> { 2 }, new List<long>(), 0, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, 0, 5, "Id", out count, null, null));
        }

        [Fact]
        public void Theft_register_whole_paged_and_with_discarded_documents()
        {
            // Two thefts; only S-1 has a return date, which the IsInStealing = 0 filter below
            // relies on.
            Store(new Stealing { WorkNumber = "S-2", OwnerName = "Б", Mark = "ЮМЗ" });
            var returned = Store(new Stealing { WorkNumber = "S-1", OwnerName = "А", DateReturn = March });
            // Changing the tracked car's discarded SVR needs SaveChanges before the DAO can see
            // it.
            first.DiscardSvrSerie = "СВ";
            first.DiscardSvrNumber = 5;
            Uow.SaveChanges();
            int count;

            // The theft register counts both thefts, the returned one included.
            Assert.Equal(2, dao.GetStealingRegisterCar().Count);
            // The discarded-documents register joins both thefts with W-1, whose SVR was
            // discarded; W-2 has none and is absent.
            Assert.Equal(new[] { "S-1", "S-2", "W-1" }, dao.GetStealingRegisterDiscardPsmSvrCar().Select(x => x.WorkNumber).OrderBy(x => x));
            Assert.Equal(new[] { "S-1", "S-2" }, dao.GetStealingRegister("WorkNumber ASC", "WorkNumberText ASC", null).Select(x => x.WorkNumber));
            // Sorting by owner name descending puts Б before А, so S-2 comes first.
            Assert.Equal(new[] { "S-2", "S-1" }, dao.GetStealingRegister(null, "PersonName DESC", null).Select(x => x.WorkNumber));
            // The last argument is a raw SQL fragment with a leading AND; IsInStealing = 0 leaves
            // only the returned theft, and count is 1.
            Assert.Equal(new[] { returned.Id }, dao.GetStealingRegisterWithPaging(0, 5, "Id", out count, " AND IsInStealing = 0").Select(x => x.Id));
            Assert.Equal(1, count);
            Assert.Single(dao.GetStealingRegisterDiscardPsmSvrCar(null, "Mark", " AND Mark = 'ЮМЗ'"));
        }

        [Fact]
        public void Cars_due_or_overdue_for_a_checkup_and_for_EIS_OATI()
        {
            // Results depend on the day the test runs, so every date here is relative to today.
            var today = DateTime.Today;
            var registration = Uow.DbSet<CarOperation>().Single(x => x.Car_Id == first.Id);
            // First's checkup is a year ago plus three days, so its next checkup falls on today
            // plus three days, as checked at the end of this test.
            Store(new CheckupRegisteredCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, OperationDate = today.AddYears(-1).AddDays(3), Inspector_Id = Current.Inspector_Id, CarOperation_Id = registration.Id, CheckupResult = Uow.DbSet<CheckupResult>().Find(1L) });
            var other = Uow.DbSet<CarOperation>().Single(x => x.Car_Id == second.Id);
            // Second's checkup is on the second day of the month thirteen months before this one,
            // so its yearly checkup fell in last month and is overdue.
            Store(new CheckupRegisteredCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, OperationDate = DateHelper.GetStartMonth(today).AddMonths(-13).AddDays(1), Inspector_Id = Current.Inspector_Id, CarOperation_Id = other.Id, CheckupResult = Uow.DbSet<CheckupResult>().Find(1L) });

            // A window of 0 to 10 days holds first's checkup due in 3 days; a window of 10 to 5
            // holds nothing.
            Assert.Equal(new[] { first.Id }, Ids(dao.GetForGEPSCheckupNotificationByDays(0, 10)));
            Assert.Empty(dao.GetForGEPSCheckupNotificationByDays(10, 5));
            Assert.Equal(new[] { second.Id }, Ids(dao.GetForGEPSCheckupExpiredNotification()));
            // The monthly notice is expected to find first only until three days before month end:
            // in a 31-day month on day 28 or earlier, otherwise nothing.
            Assert.Equal(today.Day <= DateHelper.GetEndMonth(today).AddDays(-3).Day ? new[] { first.Id } : new long[0], Ids(dao.GetForGEPSCheckupNotification()));
            // Second is given a departure five days ago; the EIS OATI lookup on today finds
            // nothing, and on today plus four days it finds only first, due today plus three.
            Store(new CarDeparture { Car = second, DepartureDate = today.AddDays(-5) });
            Assert.Empty(dao.GetCarsForEisOati(today));
            Assert.Equal(new DateTime?[] { today.AddDays(3) }, dao.GetCarsForEisOati(today.AddDays(4)).Select(x => x.NextCheckupDate));
        }

        [Fact]
        public void Searches_by_owner_identity_document_numbers_and_colour()
        {
            // Deregistering second makes it archived, which the default and the archive-including
            // lookups below tell apart.
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = second, OperationDate = March.AddDays(3), Inspector_Id = Current.Inspector_Id });

            Assert.Single(dao.GetByInn("5001"));
            // Without the flag only the active first is found by Inn; with true the archived
            // second is included.
            Assert.Equal(2, dao.GetByInn("5001", true).Count);
            // A blank patronymic and a birth date with a time of day still match the owner; a
            // patronymic the owner lacks matches nothing.
            Assert.Single(dao.GetByFIOAndBirthDate("Иванов", "Иван", " ", new DateTime(1980, 1, 2, 15, 0, 0)));
            Assert.Empty(dao.GetByFIOAndBirthDate("Иванов", "Иван", "Петрович", new DateTime(1980, 1, 2)));
            // With a date two days after the base date both cars had been registered, so both are
            // returned.
            Assert.Equal(2, dao.GetByFIOAndBirthDate("Иванов", "Иван", null, new DateTime(1980, 1, 2), March.AddDays(2)).Count);
            // Of the two plates, only one yields a row; an empty plate list yields none.
            Assert.Single(dao.GetForMobileApiByPersonGrzList("x", null, "5001", new List<string> { "0077 АВ 50", "0088 АВ 50" }));
            Assert.Empty(dao.GetForMobileApiByPersonGrzList("x", null, "5001", new List<string>()));
            Assert.Equal(new[] { "VW-1" }, dao.GetCarByParams(workNumber: "VW-1").Select(x => x.VIN));
            // Count plus one equals 2, so exactly one car is expected for W-2 when archive is
            // included.
            Assert.Equal(2, dao.GetCarByParams(grz: null, engineNumber: null, workNumber: "W-2", withArchive: true).Count + 1);
            // With no parameters the call throws ApplicationException, and the message sits on its
            // inner exception.
            Assert.Equal("Не заполнени ни один параметр поиска!", Assert.Throws<ApplicationException>(() => dao.GetCarByParams()).InnerException.Message);
            Assert.Equal(new[] { "Красный" }, dao.GetColorsForMpgu());
        }

        [Fact]
        public void Current_documents_USMT_look_up_registration_ends_report_and_operation_count()
        {
            // Block series АВ and subtype code 50 match the plate series and code of first's
            // registration.
            var block = new SpecialDocumentBlock { Serie = "АВ", InternalSubtype = new InternalSubtype { Code = "50" } };
            var registration = Uow.DbSet<CarOperation>().Single(x => x.Car_Id == first.Id);
            registration.SvrSerie = "СВ";
            registration.SvrNumber = 5;
            // Attaches plate number 77 as a Grz special document to first's registration; no PSM
            // document is attached, so Psm stays null below.
            registration.OperationSpecialDocument.Add(new OperationSpecialDocument { SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.Grz, SpecialDocument = new SpecialDocument { Serie = "АВ", Number = 77, SpecialDocumentBlock = block } });
            Uow.SaveChanges();

            var documents = dao.GetCarSpecialProduction(first.Id);
            Assert.Equal(77, documents.Grz.SpecialDocument.Number);
            Assert.Null(documents.Psm);
            // An unknown car id gives null rather than an empty result.
            Assert.Null(dao.GetCarSpecialProduction(-1));
            Assert.Equal(new[] { first.Id }, Ids(dao.GetCarByWorkNumberAndSvr(8, "W-1", "СВ", "5")));
            // For the checkup operation type with the date and the true flag, first is found even
            // by an unknown work number; a date a day before registration finds nothing.
            Assert.Equal(new[] { first.Id }, Ids(dao.GetCarByWorkNumberAndSvr(PlatformOperationTypeConsts.CheckupOperation, "W-9", "СВ", "5", March, true)));
            Assert.Empty(dao.GetCarByWorkNumberAndSvr(PlatformOperationTypeConsts.CheckupOperation, "W-1", "СВ", "5", March.AddDays(-1)));
            // For the checkup operation type without a date the lookup throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => dao.GetCarByWorkNumberAndSvr(PlatformOperationTypeConsts.CheckupOperation, "W-1", "СВ", "5"));
            // First's registration ends one year after the base date, so one day later it is
            // found; second's ends two days later and is not.
            Assert.Equal(new[] { first.Id }, Ids(dao.GetByRegistrationEndDate(March.AddYears(1).AddDays(1))));
            // Only second has a registration after one day past the base date, so only it is
            // returned.
            Assert.Equal(new[] { second.Id }, Ids(dao.GetCarsWithOperations(77, March.AddDays(1), null)));
            Assert.Equal(1, dao.GetCountOperationForCurrentCar(first.Id));
        }

    }
}
