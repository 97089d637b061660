/*
 * Runs the report DAOs, CarReportDAO and the web and API DAOs beside it, over one shared fixture
 * and pins their counts, groupings, orderings and period rules. The constructor renames the
 * current inspectorate and inspector, adds a second inspectorate with one inspector, creates
 * owners in several person groups and districts, registers their cars in different mark groups,
 * and stores two checkups; each test adds only the rows its case needs on top of that. Owner,
 * Register and Checkup build the entity graph. Register derives the car number from the owner
 * number and the mark group, and Checkup links an operation of type 40 to a registration. Most
 * expected values are strings that join several figures, so a single assertion pins a whole row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class ReportTests : DatabaseTest
    {
        /// <summary>
        /// The fixed time of 09:00 lets tests tell a bound given as March from one given as
        /// March.Date, and so check whether a report widens its bounds to whole days.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10, 9, 0, 0);
        private readonly Inspectorate second;
        private readonly long secondInspector;
        private readonly CarOperation farmTractor;
        private readonly CarOperation ivanovTractor;
        private readonly CarReportDAO dao;

        /// <summary>
        /// Runs before every test, so each test starts with seven registrations, six in the current
        /// inspectorate and one in the second, plus checkups at March+10 and March+20.
        /// </summary>
        public ReportTests()
        {
            Current.Inspectorate.Name = "Первая";
            Uow.DbSet<Inspector>().Find(Current.Inspector_Id).Name = "Орлов";
            // The expected rows show the current inspectorate with code 45; code 46 here gives
            // every per-inspectorate report a second row.
            second = Store(new Inspectorate { Code = 46, Name = "Вторая" });
            secondInspector = Store(new Inspector { Inspectorate = second, Name = "Сидоров" }).Id;
            // The first owner is the only one in person group 2 and is the one that ends up owning
            // two cars. The next three, in group 1, are spread over two districts.
            var farm = Owner(1, "ООО Поле", 2, "Северный");
            var ivanov = Owner(2, "Иванов", 1, "Северный");
            var kozlov = Owner(3, "Козлов", 1, "Северный");
            var petrov = Owner(4, "Петров", 1, "Южный");
            // This is the only fixture car with an engine power inside the current inspectorate,
            // which the tax and power-filter tests rely on.
            farmTractor = Register(farm, 1, 1, 100);
            Register(farm, 31);
            ivanovTractor = Register(ivanov, 11);
            Checkup(ivanovTractor, March.AddDays(10), 1);
            Checkup(Register(kozlov, 42), March.AddDays(20), 1);
            // Stored at 23:00 on March's day. ReportCarByOwner with March.Date still lists this
            // owner, and ReportCarRegistration with March.Date as both bounds still counts the
            // car, so those date bounds cover the whole day.
            Register(petrov, 41, date: March.Date.AddHours(23));
            Register(Owner(5, "Сергеев", 1, "Южный"), 5);
            // This is the single registration made by the second inspectorate: mark group 1,
            // MoverType_Id 2, power 50.
            Register(Owner(6, "ИП Орлов", 3, "Западный"), 1, 2, 50, secondInspector);
            dao = new CarReportDAO(Uow);
        }

        private Person Owner(long number, string name, long group, string district)
        {
            return Store(new Person { Number = number, Name = name, PersonGroup_Id = group, District = district, IsActive = true, Ogrn = "OGRN" + number, Address = "Адрес " + number });
        }

        /// <summary>
        /// An inspector of 0 stands for the current inspector, and a date of null for March.
        /// </summary>
        private CarOperation Register(Person owner, long group, long? mover = null, decimal? power = null, long inspector = 0, DateTime? date = null)
        {
            // The car number is the owner number times 100 plus the mark group. For example, owner
            // 3 with group 42 gives car 342, and later tests find cars by these numbers.
            var car = new Car { Number = owner.Number * 100 + group, Mark = new Mark { Name = "Марка " + group, MoverType_Id = mover, CarName = new CarName { Name = "Машина", MarkGroup_Id = group } } };
            // The work number follows W, then the owner number, a dash and the group, so W4-41 in
            // the stealing test names owner 4's car in group 41.
            return Store(new CarOperation { OperationType_Id = 8, Car = car, OperationDate = date ?? March, Inspector_Id = inspector == 0 ? Current.Inspector_Id : inspector,
                Person_Id = owner.Id, WorkNumber = "W" + owner.Number + "-" + group, EnginePowerLS = power });
        }

        private void Checkup(CarOperation registration, DateTime date, long result, long inspector = 0)
        {
            // The CheckupResult is fetched with Find, so the result ids passed in (1 and 2) must
            // already exist in the database. The checkup reuses the registration's owner.
            Store(new CheckupRegisteredCarOperation { OperationType_Id = 40, OperationDate = date, CarOperation_Id = registration.Id, CheckupResult = Uow.DbSet<CheckupResult>().Find(result),
                Inspector_Id = inspector == 0 ? Current.Inspector_Id : inspector, Person_Id = registration.Person_Id });
        }

        [Fact]
        public void Checkups_are_counted_per_inspectorate_and_inspector_over_whole_days()
        {
            // Stored at 14:00 on the last day of the window, so that it counts only if the end
            // bound March+12 at midnight is widened to the whole day.
            Checkup(farmTractor, March.AddDays(12).AddHours(14), 2);
            Checkup(farmTractor, March.AddDays(11), 1, secondInspector);
            var temp = new TempRegistrationOperation { OperationType_Id = 71, OperationDate = March, IsCheckup = true, StartDate = March, Inspector_Id = Current.Inspector_Id };
            temp.CheckupTempRegistrationOperation.Add(new CheckupTempRegistrationCarOperation { OperationType_Id = 40, OperationDate = March.AddDays(11), Inspector_Id = Current.Inspector_Id });
            Store(temp);

            // Trace for row 45: the fixture checkup at March+10 09:00 and the one at March+12
            // 14:00 give CheckupCount 2. The temp-registration checkup counts in the second
            // figure. Only the result-1 checkup counts as passed, and the total is 3. Row 46 has
            // the single checkup by the second inspector.
            var rows = dao.ReportCheckup(null, March.AddDays(10).AddHours(5), March.AddDays(12).Date);
            Assert.Equal(new[] { "45 Орлов 2 1 1 3", "46 Сидоров 1 0 1 1" },
                rows.Select(x => string.Join(" ", x.InspectorateCode, x.Name, x.CheckupCount, x.CheckupForOtherInspCount, x.PassedCount, x.TotalCount)));
            // With no period, every checkup of the second inspectorate counts, and its row carries
            // that inspectorate's name.
            Assert.Equal("Вторая", dao.ReportCheckup(second.Id, null, null).Single().InspectorateName);
            // With only a start bound, the checkups from March+11 on are the farm tractor one, the
            // temp-registration one and the fixture one at March+20, which gives 3; the one at
            // March+10 drops out.
            Assert.Equal(3, dao.ReportCheckup(Current.Inspectorate_Id, March.AddDays(11), null).Single().TotalCount);
        }

        [Fact]
        public void Cars_by_owner_and_the_plan_schedules()
        {
            // Only the current inspectorate's owners appear, sorted by name. The group-3 owner
            // registered by the second inspectorate is absent.
            var owners = dao.ReportCarByOwner(Current.Inspectorate_Id, March.Date);
            Assert.Equal(new[] { "Иванов", "Козлов", "ООО Поле", "Петров", "Сергеев" }, owners.Select(x => x.Name));
            var farm = owners[2];
            // These counters come from the first owner's two cars, in mark groups 1 and 31.
            Assert.Equal(new[] { 2, 1, 1, 2, 0 }, new[] { farm.TotalCount, farm.TractorCount, farm.AgriculturalCount, farm.CarCount, farm.TrailerCount });
            // Only the last owner, whose single car is in mark group 5, is flagged.
            Assert.Equal(new[] { false, false, false, false, true }, owners.Select(x => x.IsNot1KCH));
            Assert.Null(owners[0].NextCheckupDate);
            // As of March.Date the first owner's checkup at March+10 has not happened yet, so
            // NextCheckupDate is null. As of March+30 it equals that checkup plus one year.
            Assert.Equal(March.AddDays(10).AddYears(1), dao.ReportCarByOwner(Current.Inspectorate_Id, March.AddDays(30))[0].NextCheckupDate);
            // With a null inspectorate and true as the third argument, the owners of both
            // inspectorates show up, covering all three districts.
            Assert.Equal(new[] { "Западный", "Северный", "Южный" }, dao.ReportCarByOwner(null, March.Date, true).Select(x => x.AddressObjectName).Distinct().OrderBy(x => x));

            var plan = dao.ReportPlanCheckup(null, March.AddDays(30));
            Assert.Equal("ООО Поле", plan[0].Name);
            // The legal owner is listed by name. Other owners collapse into one row per person
            // group and district, with Name holding their count: the northern group-1 row counts
            // two owners, while the southern row counts only one of its two owners.
            Assert.Equal(new[] { "1 ИП Западный", "1 ФЛ Южный", "2 ФЛ Северный", "ООО Поле ЮЛ Северный" }, plan.Select(x => x.Name + " " + x.PersonGroupName + " " + x.AddressObjectName).OrderBy(x => x));
            var north = plan.Single(x => x.Name == "2");
            Assert.Equal(new DateTime(2027, 3, 25), north.NextCheckupDate);
            // The northern row's two cars split between the tractor counter and the other counter.
            Assert.Equal(2, north.TractorCount + north.OtherCount);

            // This variant returns one row per car, so the two-car owner appears twice. The owner
            // of the mark group 5 car and the second inspectorate's owner are absent.
            Assert.Equal(new[] { "Иванов", "Козлов", "ООО Поле", "ООО Поле", "Петров" }, dao.ReportPlanCheckupMoscow(Current.Inspectorate_Id, March).Select(x => x.Name));
        }

        [Fact]
        public void Cars_by_owner_group_inspectorate_and_address()
        {
            // The rows are keyed by OwnerType, so the dictionary also proves that each owner group
            // occurs only once.
            var groups = dao.ReportCarByGroupOwner(Current.Inspectorate_Id, March).ToDictionary(x => x.OwnerType);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { groups["ЮЛ"].TractorTractorWheeledCount, groups["ЮЛ"].AgriculturalGrainCombineCount, groups["ЮЛ"].PersonCount });
            var people = groups["ФЛ"];
            // The four group-1 owners own one car each, and each car lands in a different counter,
            // so PersonCount and TotalCount are both 4.
            Assert.Equal(new[] { 1, 1, 1, 1, 4, 4 }, new[] { people.TractorMiniTractorCount, people.OtherMotoCount, people.OtherSnowmobileCount, people.TrailerCount, people.PersonCount, people.TotalCount });
            var all = dao.ReportCarByGroupOwner(null, March.Date);
            // With a null inspectorate, every row carries the all-inspectorates label instead of a
            // name.
            Assert.All(all, x => Assert.Equal("Все инспекции", x.InspectorateName));
            // The group-3 owner's car, registered with MoverType_Id 2, is counted as caterpillar.
            Assert.Equal(1, all.Single(x => x.OwnerType == "ИП").TractorTractorCaterpillarCount);
            Assert.Equal(4, all.Single(x => x.OwnerType == "ФЛ").PersonCount);

            var apk = dao.ReportCarByInspectorateAndGroupOwner(null, March);
            // For 45, the legal owner's 2 cars plus the 4 private ones give a total of 6. The
            // agricultural figure of 1 overlaps those and is not added. Inspectorate 46 has only
            // the single entrepreneur car.
            Assert.Equal(new[] { "45: 2 4 0 1 6", "46: 0 0 1 0 1" }, apk.Select(x => x.InspectorateCode + ": " + string.Join(" ", x.LegalCount, x.IndividualCount, x.EntrepreneurCount, x.AgriculturalCount, x.TotalCount)));
            Assert.Equal(new[] { 4, 1 }, dao.ReportCarByInspectorateAndGroupOwnerDetailed(Current.Inspectorate_Id, March).OrderBy(x => x.PersonGroupName).Select(x => x.PersonCount));

            var address = dao.ReportCarByAddress(Current.Inspectorate_Id, March);
            // The row with an empty address name holds the totals: 6 cars and 5 owners. The
            // northern district has 4 cars but 3 owners, because one owner there has two cars.
            Assert.Equal(new[] { ":6:5", "Северный:4:3", "Южный:2:2" }, address.Select(x => x.AddressObjectName + ":" + x.TotalCount + ":" + x.PersonCount));
            // For each inspectorate, the total and the car count agree with the per-owner-group
            // figures above.
            Assert.Equal(new[] { "45 6 5", "46 1 1" }, dao.ReportCarByInspectorate(null, March).Select(x => x.InspectorateCode + " " + x.TotalCount + " " + x.CarCount));
        }

        [Fact]
        public void Supervision_registers_list_the_new_cars_and_their_owners_once()
        {
            // This is a second Person row with number 1 and the same name, group and address.
            // Register gives its car number 104 and dates it March+3.
            Register(Store(new Person { Number = 1, Name = "ООО Поле", PersonGroup_Id = 2, Ogrn = "OGRN1", Address = "Адрес 1", IsActive = true }), 4, date: March.AddDays(3));

            // A single-day period, passed as two equal timestamps, returns only this new car with
            // its OGRN.
            var cars = dao.ReportSupervisionCar(March.AddDays(3), March.AddDays(3));
            Assert.Equal("OGRN1", cars.Single().Ogrn);
            // With no start, the seven fixture cars plus the new one give 8.
            Assert.Equal(8, dao.ReportSupervisionCar(null, March.AddDays(3)).Count);
            var persons = dao.ReportSupervisionPerson(March.AddHours(5), March.AddDays(3));
            // The period holds seven owner rows, but the report returns 6, and the duplicated
            // legal owner appears exactly once.
            Assert.Equal(6, persons.Count);
            Assert.Equal(1, persons.Count(x => x.Name == "ООО Поле" && x.AddresPerson == "Адрес 1" && x.PersonGroupName == "ЮЛ"));
        }

        [Fact]
        public void Transport_tax_is_the_rate_of_the_power_band_times_the_power()
        {
            var type = Store(new CarType());
            // Mark group 1 now belongs to the new car type, so its two bands apply to the three
            // mark group 1 cars: powers 100, 50 and 80.
            Uow.DbSet<MarkGroup>().Find(1L).CarType_Id = type.Id;
            Store(new CarTaxRate { CarType_Id = type.Id, Low = 0, Rate = 5 });
            Store(new CarTaxRate { CarType_Id = type.Id, Low = 100, Rate = 10 });
            // This car, with power 80, is deregistered at March+5, inside the report period, and
            // it still gets a tax row.
            var gone = Register(Store(new Person { Number = 9, Name = "Белов", IsActive = true }), 1, 1, 80);
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = gone.Car, OperationDate = March.AddDays(5), Inspector_Id = Current.Inspector_Id });

            var tax = dao.ReportTransportTax(Current.Inspectorate_Id, March.AddDays(1), March.AddDays(9));
            // Trace: 80 is below the band starting at 100, so the rate is 5 and 80 × 5 = 400. The
            // tractor at 100 reaches the second band, so 100 × 10 = 1000. Cars outside this car
            // type or with no power give 0.
            Assert.Equal(new[] { "Белов 400", "Иванов 0", "Козлов 0", "ООО Поле 0", "ООО Поле 1000", "Петров 0", "Сергеев 0" }, tax.Select(x => x.OwnerName + " " + x.TaxSum.ToString("0")));
            // The second inspectorate's car at 50 falls in the first band: 50 × 5 = 250.
            Assert.Equal(250m, dao.ReportTransportTax(null, March, March).Single(x => x.OwnerName == "ИП Орлов").TaxSum);
            // A period that ends before any registration gives no rows at all.
            Assert.Empty(dao.ReportTransportTax(Current.Inspectorate_Id, March.AddDays(-2), March.AddDays(-1)));
        }

        [Fact]
        public void Registration_and_deregistration_statistics_by_period_inspectorate_month_and_year()
        {
            // This deregistration at March+26 falls in the month after March, which the monthly
            // figures below rely on.
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = ivanovTractor.Car, OperationDate = March.AddDays(26), Inspector_Id = Current.Inspector_Id });
            var from = new DateTime(2026, 2, 1);
            var to = new DateTime(2026, 4, 30);

            Assert.Equal(7, dao.ReportCarRegistration(null, from, to).Single().TotalCount);
            // Equal day bounds cover the whole day, so the 23:00 registration is counted among the
            // current inspectorate's 6.
            Assert.Equal(6, dao.ReportCarRegistration(Current.Inspectorate_Id, March.Date, March.Date).Single().TotalCount);
            // The diagram returns one point per month, zeros included: nothing in the first month,
            // 7 in March, nothing in the last month.
            Assert.Equal(new[] { 0, 7, 0 }, dao.ReportCarRegistrationDiagram(null, from, to).Select(x => x.TotalCount));
            Assert.Equal(new[] { "45 6", "46 1" }, dao.ReportCarRegistrationByInspectorate(null, from, to).Select(x => x.InspectorateCode + " " + x.TotalCount));
            // The by-month list, unlike the diagram, returns only months that have registrations.
            Assert.Equal("3.2026 7", dao.ReportCarRegistrationByMonth(null, from, to).Select(x => x.Month + "." + x.Year + " " + x.TotalCount).Single());
            Assert.Equal("1.2026 7", dao.ReportCarRegistrationByYear(null, from, to).Select(x => x.Month + "." + x.Year + " " + x.TotalCount).Single());
            Assert.Equal(1, dao.ReportCarDeregistration(null, from, to).Single().TotalCount);
            Assert.Equal(new[] { 0, 0, 1 }, dao.ReportCarDeregistrationDiagram(Current.Inspectorate_Id, from, to).Select(x => x.TotalCount));
            Assert.Equal("45 1", dao.ReportCarDeregistrationByInspectorate(null, from, to).Select(x => x.InspectorateCode + " " + x.TotalCount).Single());
            Assert.Equal("4.2026 1", dao.ReportCarDeregistrationByMonth(null, from, to).Select(x => x.Month + "." + x.Year + " " + x.TotalCount).Single());
            // The only deregistration was made by the current inspectorate, so the second
            // inspectorate gets an empty list below.
            Assert.Single(dao.ReportCarDeregistrationByYear(null, from, to));
            Assert.Empty(dao.ReportCarDeregistrationByYear(second.Id, from, to));

            // These figures count cars on the register at each month: 7 in March, then 6 in each
            // later month once one car has been deregistered. This method takes the inspectorate
            // after the dates.
            Assert.Equal(new[] { 7, 6, 6 }, dao.ReportCarByMonth(new DateTime(2026, 3, 1), new DateTime(2026, 5, 31), null).Select(x => x.TotalCount));
            // The current inspectorate's 6 cars minus the deregistered one give 5.
            Assert.Equal("1.2026 5", dao.ReportCarByYear(from, to, Current.Inspectorate_Id).Select(x => x.Month + "." + x.Year + " " + x.TotalCount).Single());
            // The years of these bounds are five apart, and the call returns 6 years × 12 = 72
            // monthly points.
            Assert.Equal(72, dao.ReportCarRegistrationDiagram(null, new DateTime(2015, 1, 1), new DateTime(2020, 12, 31)).Count);
            // Here the years of the bounds are six apart, and the call throws ApplicationException
            // with the period-limit message.
            Assert.Equal("Период построения диаграммы не должен превышать 5 лет.",
                Assert.Throws<ApplicationException>(() => dao.ReportCarDeregistrationDiagram(null, new DateTime(2014, 12, 1), new DateTime(2020, 1, 1))).Message);
        }

        [Fact]
        public void Checkup_statistics_by_month_inspectorate_and_year()
        {
            var temp = new TempRegistrationOperation { OperationType_Id = 71, OperationDate = March, IsCheckup = true, StartDate = March, Inspector_Id = secondInspector };
            // This temp-registration checkup by the second inspector falls in the month after
            // March.
            temp.CheckupTempRegistrationOperation.Add(new CheckupTempRegistrationCarOperation { OperationType_Id = 40, OperationDate = March.AddDays(25), Inspector_Id = secondInspector });
            Store(temp);
            var from = new DateTime(2026, 3, 1);
            var to = new DateTime(2026, 5, 31);

            // In March the two fixture checkups count as ordinary. The temp-registration checkup
            // counts as for another inspectorate in the next month, and the last month shows
            // zeros.
            Assert.Equal(new[] { "2 0", "0 1", "0 0" }, dao.ReportCheckupDiagram(null, from, to).Select(x => x.CheckupCar + " " + x.CheckupForOtherInsp));
            Assert.Equal(new[] { "45 2 0", "46 0 1" }, dao.ReportCarCheckupByInspectorate(null, from, to).Select(x => x.InspectorateCode + " " + x.CheckupCar + " " + x.CheckupForOtherInsp));
            // Like the other by-month lists, this one leaves out months with no checkups, while
            // the diagram keeps them.
            Assert.Equal(new[] { "3 2 0", "4 0 1" }, dao.ReportCarCheckupByMonth(from, to, null).Select(x => x.Month + " " + x.CheckupCar + " " + x.CheckupForOtherInsp));
            // The second inspectorate's year holds only the temp-registration checkup.
            Assert.Equal("2026 0 1", dao.ReportCarCheckupByYear(from, to, second.Id).Select(x => x.Year + " " + x.CheckupCar + " " + x.CheckupForOtherInsp).Single());
        }

        [Fact]
        public void KCH1_forms_count_the_register_and_the_checkups_by_kind_and_owner()
        {
            Checkup(farmTractor, March.AddDays(15), 2);
            // A group-4 owner with one more mark group 1 car, registered at March, adds an eighth
            // registration.
            Register(Owner(7, "КФХ Нива", 4, "Южный"), 1, 1);
            var from = new DateTime(2026, 3, 1);
            var to = new DateTime(2026, 3, 31);
            // Seven figures and PersonCount are joined into one string, so each assertion pins a
            // whole form row.
            Func<ReportKCH1View, string> figures = x => string.Join(" ", x.Row1, x.Row2, x.Row3, x.Row4, x.Row5, x.Row6, x.Row7, x.PersonCount);

            var form = dao.ReportKCH1(null, from, to);
            // The rows come back in RowNumber order, and 5 and 6 are absent.
            Assert.Equal(new[] { 3, 4, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 }, form.Select(x => x.RowNumber));
            Assert.Equal(new[] { "2 1 0 1 2 0 0 2", "1 0 0 0 1 0 0 1" }, form.Take(2).Select(figures));
            Assert.Equal("1 1 1 0 0 0 0 1", figures(form.Single(x => x.RowNumber == 9)));
            // Row1 counts the 8 registrations, and Row2 matches the three checkups stored in
            // March.
            Assert.Equal("8 3 2 1 6 0 0 7", figures(dao.ReportKCH1Sub(null, from, to, 0, false)));
            Assert.Equal(14, dao.ReportKCH1New(Current.Inspectorate_Id, from, to).Count);
            Assert.Equal("0 0 0 0 0 0 0 2", figures(dao.ReportKCH1NewSubPerson(null, from, to, 1, false)));
            var detailed = dao.ReportKCH1NewDetailed(null, from, to);
            Assert.Equal(new[] { "1 0 0 0 1 0 0 1", "0 0 0 0 0 0 0 0", "1 1 0 1 1 0 0 1" }, detailed.Take(3).Select(figures));
            // The new owner's car raises the current inspectorate to 7, and the second
            // inspectorate keeps its 1.
            Assert.Equal(new[] { "45 7", "46 1" }, dao.ReportKCH1ByInspectorate(null, from, to, 0, false).Select(x => x.InspectorateCode + " " + x.Row1));
            // Row1 stays at 7 in both months, while Row3 drops from 2 in March to 0 in the month
            // after.
            Assert.Equal(new[] { "3 2026 2 7", "4 2026 0 7" }, dao.ReportKCH1ByMonth(from, new DateTime(2026, 4, 30), 0, false, Current.Inspectorate_Id).Select(x => x.Month + " " + x.Year + " " + x.Row3 + " " + x.Row1));
            Assert.Equal("1 2026 3", dao.ReportKCH1ByYear(from, to, 0, false, null).Select(x => x.Month + " " + x.Year + " " + x.Row2).Single());

            // A checkup dated today makes the current-year period contain at least one checkup,
            // whatever day the test runs.
            Checkup(farmTractor, DateTime.Today, 1);
            // GetCurrent must agree with ReportKCH1Sub from the first of the current year up to
            // today, while Row1 stays at the eight registrations.
            var current = new ReportKCH1ViewExportDAO(Uow).GetCurrent();
            var expected = dao.ReportKCH1Sub(null, new DateTime(DateTime.Today.Year, 1, 1), DateTime.Today, 0, false);
            Assert.Equal(new[] { 8, expected.Row2, expected.Row3 }, new[] { current.Row1, current.Row2, current.Row3 });
            Assert.True(current.Row3 >= 1);
        }

        [Fact]
        public void Consolidated_KCH1_forms_with_totals_before_the_district_details()
        {
            Checkup(ivanovTractor, March.AddDays(12), 2);
            var from = new DateTime(2026, 3, 1);
            var to = new DateTime(2026, 3, 31);

            // The row with TempNumber 0 holds the totals for an inspectorate and comes before its
            // numbered district rows.
            var details = dao.ReportKCH1Consolidated(from, to, false, true, true);
            Assert.Equal(new[] { "45 0 4 3 2 1", "45 1 2 2 1 1", "45 2 2 1 1 0" }, details.Select(x => string.Join(" ", x.InspectorateCode, x.TempNumber, x.RowTotal1, x.RowSam1, x.RowS1, x.Row31)));
            Assert.Equal(new[] { 2, 1 }, new[] { details[0].RowTotal2, details[0].Row91 });
            Assert.Equal(new[] { "45 0 2 1 1", "46 0 1 0 0" }, dao.ReportKCH1Consolidated(from, to, false, false, false).Select(x => string.Join(" ", x.InspectorateCode, x.TempNumber, x.RowTotal1, x.Row11, x.Row51)));
            // A period with no data yields no rows at all, not rows of zeros.
            Assert.Empty(dao.ReportKCH1Consolidated(new DateTime(2020, 1, 1), new DateTime(2020, 1, 2), false, false, true));
            // The same period gives RowTotal3 of 2 in the consolidated form and 3 in the Var3
            // query.
            Assert.Equal(new[] { 2, 3 }, new[] { details[0].RowTotal3, dao.GetReportKCH1ConsolidatedVar3(from, to, false, true).Single().RowTotal3 });
            // The Var3 details list one row per district, by address name.
            Assert.Equal(new[] { "Северный", "Южный" }, dao.GetReportKCH1ConsolidatedVar3Details(from, to, false, true).Select(x => x.AddressObjectName));
        }

        [Fact]
        public void Tax_service_reports_by_owner_kind_district_power_and_change()
        {
            // The change operation of type 25 on the tractor sets power 120. It is the third row
            // that carries a power value.
            Store(new CarOperation { OperationType_Id = 25, Car = farmTractor.Car, OperationDate = March.AddDays(5), Inspector_Id = Current.Inspector_Id, Person_Id = farmTractor.Person_Id, EnginePowerLS = 120 });
            var moto = Uow.DbSet<Car>().Single(x => x.Number == 342);
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = moto, OperationDate = March.AddDays(6), Inspector_Id = Current.Inspector_Id });
            // This owner is a PhysicalPerson, the only one in the fixture, registered at March+1
            // in the southern district.
            Register(Store(new PhysicalPerson { Number = 8, Name = "Орлова", District = "Южный", IdentityDocumentType_Id = Store(new IdentityDocumentType()).Id, IsActive = true }), 1, date: March.AddDays(1));
            Store(new Stealing { WorkNumber = "W4-41" });
            var imns = new CarImnsViewWebDAO(Uow);
            var end = March.AddDays(10);
            // The lambda takes changed before power, while Get takes power before changed, so the
            // lambda swaps them.
            Func<bool?, bool, bool, string, bool, bool, bool, List<CarImnsView>> report = (physical, changed, power, district, registered, all, stealings) =>
                imns.Get(null, March, end, physical, power, changed, district, registered, all, stealings);

            // The seven fixture registrations, the new one, the change operation and the
            // deregistration give 10.
            Assert.Equal(10, report(null, false, false, null, false, true, false).Count);
            Assert.Equal(9, report(null, false, false, "", false, false, false).Count);
            // Filtering on changed only and on power only both give the three rows that carry a
            // power value.
            Assert.Equal(new decimal?[] { 100, 50, 120 }, report(null, true, false, null, false, true, false).Select(x => x.EnginePowerLS));
            Assert.Equal(new decimal?[] { 100, 50, 120 }, report(null, false, true, null, false, true, false).Select(x => x.EnginePowerLS));
            Assert.Equal(new[] { "Орлова", "Петров", "Сергеев" }, report(null, false, false, "Южный", false, true, false).Select(x => x.PersonName).OrderBy(x => x));
            // True for the first argument keeps only the PhysicalPerson owner.
            Assert.Equal("Орлова", report(true, false, false, null, false, true, false).Single().PersonName);
            // Filtering on registered drops every row of the deregistered car.
            Assert.DoesNotContain(report(null, false, false, null, true, true, false), x => x.Car_Id == moto.Id);
            // With stealings on, the stealing row comes last.
            Assert.Equal("Угон", report(null, false, false, null, false, true, true).Last().OperationTypeName);
            var stamp = report(null, false, false, null, false, true, true).Max(x => x.UpdateTimestamp);
            farmTractor.Car.Color = "Красный";
            Uow.SaveChanges();
            // After the car is edited, passing the earlier maximum UpdateTimestamp returns only
            // that car's rows, the ones updated since the stamp.
            Assert.Equal(new[] { farmTractor.Car_Id }, imns.Get(Current.Inspectorate_Id, March, end, null, false, false, "", false, true, true, stamp).Select(x => x.Car_Id).Distinct());
            int count;
            // The extra condition keeps the legal owner's three rows: two registrations and the
            // change. Two fit the page, and count reports all three.
            Assert.Equal(2, imns.GetReportFormat2005WithPaging(1, null, March, end, null, false, false, null, false, true, 0, 2, "Id", " AND PersonName = 'ООО Поле'", out count).Count);
            Assert.Equal(3, count);
            // The second inspectorate has one registered row, so the page and count each give 1.
            Assert.Equal(2, imns.GetReportFormat2005WithPaging(0, second.Id, March, end, null, false, false, null, true, true, 0, 5, "Id", null, out count).Count + count);
            var registered = report(null, false, false, null, true, true, false);
            // The result equals the third and fourth registered rows in id order, and count equals
            // the whole registered list.
            Assert.Equal(registered.Select(x => x.Id).OrderBy(x => x).Skip(2).Take(2), imns.GetReportFormat2005WithPaging(2, null, March, end, null, false, false, null, true, true, 0, 2, "Id", null, out count).Select(x => x.Id));
            Assert.Equal(registered.Count, count);

            var gibdd = new CarImnsView2DAO(Uow).Get(null, March, end, null, false, "", false);
            // Eight of the rows carry one operation type and two carry others, one each.
            Assert.Equal(new[] { 11, 11, 11, 11, 11, 11, 11, 11, 41, 62 }, gibdd.Select(x => x.TypeOperation).OrderBy(x => x));
            Assert.Equal(8, new CarImnsView2DAO(Uow).Get(null, March, end, null, false, null, true).Count);
            Assert.Single(imns.GetReportCarImnsFormatGibdd(1, null, March, end, null, true, "", false, 0, 1, "Id", " AND Inn IS NULL", out count));
            Assert.Equal(3, count);
            imns.GetReportCarImnsFormatGibdd(0, null, March, end, null, false, "", true, 0, 2, "Id", null, out count);
            // The count from the paged Gibdd call equals the size of the unpaged list with the
            // same filters.
            Assert.Equal(new CarImnsView2DAO(Uow).Get(null, March, end, null, false, "", true).Count, count);
        }

        [Fact]
        public void Tax_service_protocols_and_the_reconciliation_report()
        {
            Guid first = Guid.NewGuid(), second = Guid.NewGuid(), late = Guid.NewGuid();
            // DateImportProtocol is always two days after DateOperation.
            Func<long, Guid, int, string, ImnsExport> export = (operation, document, day, error) => Store(new ImnsExport { CarOperation_Id = operation, Document_Id = document,
                DateOperation = March.AddDays(day), DateImportProtocol = March.AddDays(day + 2), Error = error, Inspector = Uow.DbSet<Inspector>().Find(Current.Inspector_Id) });
            var old = export(farmTractor.Id, first, 0, "Старая ошибка");
            var newest = export(farmTractor.Id, first, 1, "Ошибка");
            export(ivanovTractor.Id, second, 0, null);
            // This export is dated March+20, outside every period used below.
            var pending = export(ivanovTractor.Id, late, 20, "Поздняя");
            var imns = new CarImnsViewDAO(Uow);
            var errors = new CarImnsViewErrorWebDAO(Uow);
            int count;

            // The tractor has two exports under one document, and only the newest one's error is
            // returned.
            Assert.Equal("Ошибка", imns.GetCarViewImnsError(null, March, March.AddDays(5), false).Single().Error);
            Assert.Equal(2, imns.GetCarViewImnsError(Current.Inspectorate_Id, March, March.AddDays(5), false, false).Count);
            Assert.Equal(3, imns.GetCarViewImnsError(null, March, March.AddDays(5), true).Count + 1);
            Assert.Equal(2, imns.GetCarViewImnsError(null, March, March.AddDays(5), false, new List<Guid?> { first, second }, false).Count);
            var page = errors.GetCarViewImnsErrorWithPaging(null, March, March.AddDays(5), false, 0, 10, "Id", null, new List<Guid?> { first, second }, out count, new List<long> { newest.Id }, false);
            // IsChecked is true only for the id passed in the checked list. Count includes the
            // older export as well.
            Assert.Equal(new[] { false, true, false }, page.Select(x => x.IsChecked));
            Assert.Equal(3, count);
            Assert.Equal(new[] { newest.Id }, errors.GetCarViewImnsErrorWithPaging(null, March, March.AddDays(5), false, 0, 10, "Id", " AND Error = 'Ошибка'", new List<Guid?> { first }, out count, null, false).Select(x => x.Id));
            // Only the listed ids inside the period are printed, in the requested order. The
            // export at March+20 is left out.
            Assert.Equal(new[] { newest.Id, old.Id }, errors.GetCarViewImnsErrorForPrint(null, March, March.AddDays(5), false, "Id DESC", "", new List<long> { old.Id, newest.Id, pending.Id }).Select(x => x.Id));
            // An empty id list still applies the extra condition, which returns the older export.
            Assert.Equal(new[] { old.Id }, errors.GetCarViewImnsErrorForPrint(null, March, March.AddDays(5), false, "Id", " AND Error = 'Старая ошибка'", new List<long>()).Select(x => x.Id));

            var rectal = new CarRectalViewWebDAO(Uow);
            Assert.Equal(7, rectal.Get(null, March, March.AddDays(10), "", false, false, 0).Count);
            // The current inspectorate has four group-1 cars.
            Assert.Equal(4, rectal.Get(Current.Inspectorate_Id, March, March.AddDays(10), "ФЛ", false, false, 0).Count);
            Assert.Equal(new[] { farmTractor.Car_Id }, rectal.Get(Current.Inspectorate_Id, March, March, null, true, true, 1).Select(x => (long?)x.Car_Id));
            Assert.Empty(rectal.Get(null, March.AddDays(1), March.AddDays(2), null, false, false, 1));
            var checkedPage = rectal.GetWithPaging(null, March, March.AddDays(10), null, false, false, 0, 0, 3, "Id", " AND PersonGroupName = 'ФЛ'", new List<long> { ivanovTractor.Car_Id.Value });
            // IsChecked is true only for the car id passed in the list.
            Assert.Equal(new[] { true, false, false }, checkedPage.Select(x => x.IsChecked));
            Assert.Equal(7, rectal.GetListChecked(null, March, March.AddDays(10), "", false, false, 0).Count);
            Assert.Single(rectal.GetListChecked(Current.Inspectorate_Id, March.Date, March.Date, null, true, true, 1));
        }

        [Fact]
        public void Regional_dashboard_counts_by_mark_group_inspectorate_and_year()
        {
            // Car 131 is the first owner's mark group 31 car.
            var combine = Uow.DbSet<Car>().Single(x => x.Number == 131);
            combine.IssueYear = 2000;
            farmTractor.Car.IssueYear = 2010;
            farmTractor.Category = Uow.DbSet<Category>().Find(3L);
            Uow.SaveChanges();
            Register(Owner(7, "КФХ Нива", 4, "Южный"), 5);
            Checkup(Uow.DbSet<CarOperation>().Single(x => x.Car_Id == combine.Id), DateTime.Today, 1);
            // The checkup below is made by an inspector of an inspectorate with RegionCode 99.
            var elsewhere = Store(new Inspector { Inspectorate = Store(new Inspectorate { Code = 47, RegionCode = 99 }) }).Id;
            Checkup(Uow.DbSet<CarOperation>().Single(x => x.Car_Id == combine.Id), DateTime.Today, 1, elsewhere);
            Store(new CarConstraint { Car = combine, CarConstraintType = new CarConstraintType { Name = "АРЕСТ имущества" }, ConstraintDate = March });
            var dashboard = new R02DashboardApiDAO(Uow);
            Func<List<R02DashboardCarByGroupView>, string> groups = list => string.Join(", ", list.Select(x => x.GroupValue + ":" + x.CarCount));

            // Only today's checkup by the current inspector is counted for 31. The one made from
            // the RegionCode 99 inspectorate is not.
            Assert.Equal(1, dashboard.GetCheckupByInspectorate(31, null).Single().CheckupCount);
            Assert.Equal(0, dashboard.GetCheckupByInspectorate(31, second.Id).Single().CheckupCount);
            // A car with no issue year is grouped under an empty value, shown before the colon.
            Assert.Equal(":1, 2010:1", groups(dashboard.GetCarByYear(MarkGroupConsts.Tractor, Current.Inspectorate_Id)));
            Assert.Equal("ИП:2, ФЛ:4, ЮЛ:2", groups(dashboard.GetCarByOwnerGroup(null, null)));
            Assert.Equal("B:1, НЕ УКАЗАНА:2", groups(dashboard.GetCarByCategory(MarkGroupConsts.Tractor, null)));
            Assert.Equal("B:1, НЕ УКАЗАНА:1", groups(dashboard.GetCarByCategory(MarkGroupConsts.Tractor, Current.Inspectorate_Id)));
            // A mark group the method does not handle throws ApplicationException whose message is
            // the method name.
            Assert.Equal("GetCarByCategory", Assert.Throws<ApplicationException>(() => dashboard.GetCarByCategory(999, null)).Message);

            var now = dashboard.GetCarStatisticByYear(DateTime.Now.Year, 31, null).Single();
            Assert.Equal(new int?[] { 1, 1, 1, 0, 1 }, new[] { now.RegisteredCount, now.CheckupFromRegisteredCount, now.ArrestedFromRegisteredCount, now.InExploitationCount, now.Older10YearsCount });
            var last = DateTime.Now.Year - 1;
            // Both cars were registered last year with mark group 34. Each has a checkup with
            // result 1, and the second one also has a later checkup with result 2.
            var mower = Register(Owner(8, "Мельников", 1, "Южный"), 34, power: 30, date: new DateTime(last, 6, 1));
            Checkup(mower, new DateTime(last, 7, 1), 1);
            var failed = Register(Owner(9, "Зайцев", 1, "Южный"), 34, power: 20, date: new DateTime(last, 6, 1));
            Checkup(failed, new DateTime(last, 7, 1), 1);
            Checkup(failed, new DateTime(last, 8, 1), 2);
            var past = dashboard.GetCarStatisticByYear(last, 34, null).Single();
            // The car whose latest checkup has result 2 counts as registered, but neither as
            // checked nor as in exploitation, so those figures and powers come from the 30-power
            // car only.
            Assert.Equal(new int?[] { 2, 1, 0, 1 }, new[] { past.RegisteredCount, past.CheckupFromRegisteredCount, past.ArrestedFromRegisteredCount, past.InExploitationCount });
            Assert.Equal(new decimal?[] { 30m, 30m }, new[] { past.InExploitationEnginePowerLS, past.CheckupFromRegisteredEnginePowerLS });
            var empty = dashboard.GetCarStatisticByYear(2000, null, null).Single();
            Assert.Equal(0, empty.RegisteredCount);
            // A year with no cars gives a count of 0 but a null power total.
            Assert.Null(empty.EnginePowerLSTotal);
        }

        [Fact]
        public void Supervision_export_lists_legal_owners_in_their_latest_version_with_their_cars()
        {
            // A second version of owner 1 with a new name and an INN. The report must show this
            // version.
            Store(new Person { Number = 1, Name = "ООО Поле и Ко", PersonGroup_Id = 2, IsActive = true, Version = 2, Inn = "7701" });
            var knd = new R50KndApiDAO(Uow);

            // The owner in group 3 has no INN, so nothing follows the final space.
            Assert.Equal(new[] { "1 ООО Поле и Ко 7701", "6 ИП Орлов " }, knd.GetCarPerson().Select(x => x.Number + " " + x.Name + " " + x.Inn));
            // There is one row per car, named by its owner number and its mark.
            Assert.Equal(new[] { "1 Марка 1", "1 Марка 31", "6 Марка 1" }, knd.GetCar().Select(x => x.PersonNumber + " " + x.Mark).OrderBy(x => x));
        }

        [Fact]
        public void BI_counters_by_period_inspectorate_and_owner_group()
        {
            var owner = Uow.DbSet<Person>().Single(x => x.Number == 1);
            // Every car gets issue year 2015 first, so only the tractor changed below matches
            // 2010.
            Uow.ExecuteCommand("UPDATE CarSet SET IssueYear = 2015");
            farmTractor.Car.IssueYear = 2010;
            Uow.SaveChanges();
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = ivanovTractor.Car, OperationDate = March.AddDays(1), Inspector_Id = Current.Inspector_Id, Person_Id = ivanovTractor.Person_Id });
            // Each helper call stores an operation of the given type for owner 1, offset by the
            // given number of days from March.
            Func<long, int, Operation> operation = (type, day) => Store(new Operation { OperationType_Id = type, OperationDate = March.AddDays(day), Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id });
            foreach (var type in new long[] { 29, 30, 30, 37, 52 })
                operation(type, 1);
            // These rows are written into the subtype tables by raw SQL, keyed by the new
            // operation's id, with {0} and {1} filled from the arguments.
            Uow.ExecuteCommand("INSERT INTO OperationSet_Protocol (Id, FineSum) VALUES ({0}, {1})", operation(36, 2).Id, 1500.5m);
            // This operation is dated thirty days before March, but its cancellation date falls
            // inside the period.
            Uow.ExecuteCommand("INSERT INTO OperationSet_Taxi (Id, CancellationDate) VALUES ({0}, {1})", operation(52, -30).Id, March.AddDays(3));
            Store(new Certification { CreationDate = March.AddDays(2), Person = owner, Inspectorate = Current.Inspectorate });
            var bi = new R86BIApiDAO(Uow);
            DateTime? from = March.Date, to = March.AddDays(30);

            // Expected counts: 7 registrations in all, 1 car from 2010, 1 for the second
            // inspectorate, and 2 cars for owner group 2.
            Assert.Equal(new long[] { 7, 1, 1, 2 }, new[] { bi.GetCarRegistrationCount(null, from, to, null, null), bi.GetCarRegistrationCount(null, from, to, null, 2010),
                bi.GetCarRegistrationCount(second.Id, from, to, null, null), bi.GetCarRegistrationCount(null, from, to, 2, null) });
            Assert.Equal(new[] { 1, 2, 1, 1, 1, 2, 1, 1, 1 }, new[] { bi.GetCarDeregistrationCount(null, from, to, null), bi.GetCarCheckupCount(null, from, to, null),
                bi.GetCertificateCount(Current.Inspectorate_Id, from, to, 2), bi.GetAttractionRegistrationCount(null, from, to, null), bi.GetProtocolCount(null, from, to, 2),
                bi.GetAttractionDeregistrationCount(null, from, to, null), bi.GetTaxiCount(null, from, to, null), bi.GetTaxiReturnedCount(null, from, to, null), bi.GetPrescriptionCount(null, from, to, null) });
            Assert.Equal(1500.5m, bi.GetFineSumCount(null, from, to, null));
            // The protocol's owner is in group 2, so the group-1 fine sum is 0. The second
            // inspectorate has no taxi operations.
            Assert.Equal(new[] { 0m, 0m }, new[] { bi.GetFineSumCount(null, from, to, 1), bi.GetTaxiCount(second.Id, from, to, null) });
        }
    }
}
