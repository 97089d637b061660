/*
 * Checks CarViewWebDAO lookups by plate, PSM, SVR, work number, owner and date, along with the
 * registration journals and the leasing cache on the car row. The constructor registers two cars
 * for one owner. First has plate 77, PSM 123 and an SVR, and is flagged IsGetByGRZ; second, two
 * days later, has plate 88, PSM 124 and no SVR. Tests add type 25 operations carrying a new plate,
 * deregistrations or constraints, and check which rows each query returns. Formatted numbers are
 * padded: plate 77 reads "0077 АВ 50" and PSM 124 reads "ТС 000124".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class CarViewTests : DatabaseTest
    {
        private static readonly DateTime March = new DateTime(2026, 3, 10, 9, 0, 0);
        private readonly Person owner;
        private readonly Car first;
        private readonly Car second;
        private readonly CarViewWebDAO dao;

        public CarViewTests()
        {
            // Inn 123 and Kpp 456 drive the juridical plate lookup; the identity number is stored
            // with spaces and matched below without them.
            owner = Store(new PhysicalPerson { Number = 77, Name = "Иванов", Inn = "123", Kpp = "456", IdentityDocumentType_Id = Store(new IdentityDocumentType()).Id, IdentityDocumentNumber = "45 01 123456" });
            first = Registered(March, "W-1", 77, 123, "СВ 5", 1);
            second = Registered(March.AddDays(2), "W-2", 88, 124, null, 2);
            dao = new CarViewWebDAO(Uow);
        }

        private Car Registered(DateTime date, string workNumber, int grz, int psm, string svr, long number)
        {
            // IsGetByGRZ is set only for plate 77, so the plate-issued register holds first alone.
            var car = Store(new Car { Number = number, IsGetByGRZ = grz == 77, Mark = new Mark { Name = "МТЗ" } });
            Operation(car, 8, date, grz, psm, svr);
            return car;
        }

        private CarOperation Operation(Car car, long type, DateTime date, int? grz = null, int? psm = null, string svr = null)
        {
            // The work number is built from car.Number, so first's operations carry W-1; any
            // non-null svr stores series СВ and number 5.
            return Store(new CarOperation { OperationType_Id = type, Car = car, OperationDate = date, Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id, WorkNumber = "W-" + car.Number,
                GrzNumber = grz, GrzSerie = grz == null ? null : "АВ", GrzCode = "50", PsmSerie = "ТС", PsmNumber = psm, SvrSerie = svr == null ? null : "СВ", SvrNumber = svr == null ? (int?)null : 5 });
        }

        private void Deregister(Car car, DateTime date)
        {
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = car, OperationDate = date, Inspector_Id = Current.Inspector_Id });
        }

        private static IEnumerable<long> Ids(IEnumerable<CarView> views)
        {
            // Journal rows may have no Car_Id, so their own Id is used instead.
            return views.Select(x => x.Car_Id ?? x.Id).OrderBy(x => x);
        }

        [Fact]
        public void A_car_as_it_stood_on_a_date_by_id_or_plate()
        {
            // A type 25 operation five days after the base date gives first plate 99.
            Operation(first, 25, March.AddDays(5), grz: 99);

            Assert.Equal("0077 АВ 50", dao.GetByIdAndDate(first.Id, March.AddDays(4)).IssuedGrz);
            // At midnight on day five the plate is already 99, though the operation is at 09:00,
            // so the date is compared by day, not time.
            Assert.Equal("0099 АВ 50", dao.GetByIdAndDate(first.Id, March.AddDays(5).Date).IssuedGrz);
            Assert.Null(dao.GetByIdAndDate(second.Id, March));
            Assert.Equal(first.Id, dao.GetCarViewByGrzAndDate(March, "АВ", 77, 50).Car_Id);
            // By day six first carries plate 99, so no car matches plate 77 on that date.
            Assert.Null(dao.GetCarViewByGrzAndDate(March.AddDays(6), "АВ", 77, 50));
        }

        [Fact]
        public void Look_ups_by_plate_Psm_Svr_and_archived_work_number()
        {
            string message;
            Assert.Equal(first.Id, dao.GetByGRZ("0077 АВ 50").Car_Id);
            Assert.Equal(first.Id, dao.GetByGRZAndJuridical("0077 АВ 50", "123", "456").Car_Id);
            // The juridical lookup needs both Inn and Kpp to match; Kpp 457 gives null.
            Assert.Null(dao.GetByGRZAndJuridical("0077 АВ 50", "123", "457"));
            Assert.Equal(first.Id, dao.GetByGRZAndPhysical("0077 АВ 50", ((PhysicalPerson)owner).IdentityDocumentType_Id, "4501123456").Car_Id);
            Assert.Equal(second.Id, dao.GetByPsm("ТС 000124").Car_Id);
            Assert.Equal(new[] { second.Id }, Ids(dao.GetListByPsm("ТС 000124")));
            Assert.Equal(new[] { first.Id }, Ids(dao.GetByPsmOnRegistration("ТС 000123")));
            Assert.Equal(first.Id, dao.CheckActivePsm(first.Id).Car_Id);
            Assert.Equal(first.Id, dao.GetBySvr("СВ 5").Car_Id);
            Assert.Equal(first.Id, dao.GetBySvrOnRegistration("СВ 5").Car_Id);
            // While W-1 is still registered the work-number lookup returns null with an empty
            // message; after deregistration it finds first.
            Assert.Null(dao.GetByWorkNumber("W-1", out message));
            Assert.Equal("", message);

            // A third car with the same plate 77, registered later, is the one returned, and the
            // message lists both cars and says the first record will be used.
            var third = Registered(March.AddDays(3), "W-3", 77, 125, null, 3);
            Assert.Equal(third.Id, dao.GetByGRZOnRegistration("0077 АВ 50", out message).Car_Id);
            // The message uses "\r\n" inside but ends with Environment.NewLine.
            Assert.StartsWith("По данному ГРЗ найдено 2 ТС:\r\n1. ГРЗ: ", message);
            Assert.EndsWith("Для дальнейшей работы будут использованы данные из первой записи." + Environment.NewLine, message);
            // After first is deregistered its PSM is found in the archive, the active PSM 124 is
            // not, and the SVR and active-PSM checks return null.
            Deregister(first, March.AddDays(4));
            Assert.Null(dao.GetByPsmOnArchive("ТС 000124"));
            Assert.Equal(first.Id, dao.GetByPsmOnArchive("ТС 000123").Car_Id);
            Assert.Null(dao.GetBySvrOnRegistration("СВ 5"));
            Assert.Null(dao.CheckActivePsm(first.Id));
            Assert.Equal(first.Id, dao.GetByWorkNumber("W-1", out message).Car_Id);
        }

        [Fact]
        public void An_owners_cars_whole_sorted_paged_and_selected()
        {
            int count;
            var ids = new List<long>();
            // Get takes the owner number 77; the overloads add a plate, an inspectorate id or a
            // row limit, and an inspectorate that registered nothing gets an empty list.
            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.Get(77, false)));
            Assert.Single(dao.Get(77, false, selectTop: 1));
            Assert.Equal(new[] { second.Id }, Ids(dao.Get(77, false, "0088 АВ 50")));
            var elsewhere = Store(new Inspectorate { Code = 12 }).Id;
            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.Get(77, false, Current.Inspectorate_Id)));
            Assert.Empty(dao.Get(77, false, elsewhere));
            Assert.Empty(dao.Get(77, false, "0088 АВ 50", elsewhere));
            // A raw sort and SQL filter: RegistrationDate DESC puts second, registered later,
            // first.
            Assert.Equal(new[] { second.Id, first.Id }, dao.Get(77, false, "RegistrationDate DESC", " AND Number > 0", "").Select(x => x.Car_Id.Value));

            // Count reports both cars while the page holds a single row, flagged IsChecked because
            // second's id is in the passed list.
            var page = dao.GetWithPagingForGetCarViewOnPersonNumber(77, false, 1, 5, "RegistrationDate", "", out count, new List<long> { second.Id });
            Assert.Equal(2, count);
            Assert.True(page.Single().IsChecked);
            // Only first passes the Number = 1 filter; its id is written back through ref ids, and
            // its plate is padded to six digits.
            var selected = dao.GetWithPagingSelectedCars(77, false, "Number", " AND Number = 1", new List<long> { first.Id }, out count, ref ids, 0, 5);
            Assert.Equal(new[] { first.Id }, ids);
            Assert.Equal("000077 АВ 50", selected.Single().GrzSerieNumber);
            Assert.True(selected.Single().IsChecked);
            // With the flag set to true nothing is returned here.
            Assert.Empty(dao.GetWithPagingSelectedCars(77, true, "Number", null, null, out count, ref ids, 0, 5));
            // The unknown id -1 is ignored and the two real cars are returned.
            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.GetCarsByIds(new List<long> { first.Id, second.Id, -1 })));
        }

        [Fact]
        public void An_owners_cars_on_a_date_and_under_constraint()
        {
            // First is deregistered one day after the base date and second has a constraint from
            // the base date.
            Deregister(first, March.AddDays(1));
            Store(new CarConstraint { Car = second, ConstraintDate = March });

            // On the deregistration date first is still in the owner's list; with the trailing
            // flag true that list is empty.
            Assert.Equal(new[] { first.Id }, Ids(dao.GetByPersonNumber(null, 77, March.AddDays(1))));
            Assert.Empty(dao.GetByPersonNumber(null, 77, March.AddDays(1), true));
            // With the inspectorate, the flag and a date two days on, only the constrained second
            // is returned, as with GetCarViewsWithConstraints.
            Assert.Equal(new[] { second.Id }, Ids(dao.GetByPersonNumber(Current.Inspectorate, 77, null, true, March.AddDays(2))));
            Assert.Empty(dao.GetByPersonNumber(Store(new Inspectorate { Code = 12 }), 77, null));
            Assert.Equal(new[] { second.Id }, Ids(dao.GetCarViewsWithConstraints(77)));
        }

        [Fact]
        public void Registration_journal_with_changes_and_deregistrations()
        {
            // A type 25 operation with plate 99 on day three and a deregistration of second on day
            // four feed the journal rows below.
            var change = Operation(first, 25, March.AddDays(3), grz: 99);
            Deregister(second, March.AddDays(4));
            int count;

            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.GetForJournal(Current.Inspectorate, March.AddDays(3), null, false, false, false, false)));
            Assert.Equal(new[] { first.Id, second.Id }, Ids(dao.GetForJournal(Current.Inspectorate, March.AddDays(1), March.AddDays(3), false, false, true, false)));
            Assert.Empty(dao.GetForJournal(null, March.AddDays(1), March.AddDays(3), false, false, true, false));
            // With an inspectorate of code 0 and these flags, the only row carrying a ChangeDate
            // is the type 25 operation itself.
            Assert.Equal(new[] { change.Id }, dao.GetForJournal(Store(new Inspectorate { Code = 0 }), March.AddDays(3), null, true, true, false, true).Where(x => x.ChangeDate != null).Select(x => x.Id));
            Assert.Equal(2, dao.GetForJournalWithPaging(Current.Inspectorate_Id, null, null, false, false, 0, 5, "Id", null, out count).Count);
            Assert.Equal(2, dao.GetForJournalWithPaging(Current.Inspectorate_Id, March, null, false, false, 0, 5, "Id", null, out count).Count);
            // Setting the third argument to true adds a third row to the two registrations.
            Assert.Equal(3, dao.GetForJournalWithPaging(Current.Inspectorate_Id, March, null, true, false, 0, 5, "Id", null, out count).Count);
            Assert.Equal(2, dao.GetForRegisterCarJournal(Current.Inspectorate_Id, March.AddDays(3), null, true, true, false, false).Count);
            Assert.Equal(3, dao.GetForRegisterCarJournal(Current.Inspectorate_Id, null, null, true, false, true, false).Count);
            Assert.Empty(dao.GetForRegisterCarJournal(null, null, null, true, false, true, false));
            // The journal with deregistrations counts four rows, and the next line checks that no
            // Id repeats among them.
            var journal = dao.GetRegisterCarJournalWithDeregestration(false, false, false, Current.Inspectorate_Id, null, null, 0, 10, null, "Id", out count);
            Assert.Equal(4, count);
            Assert.Equal(journal.Select(x => x.Id).OrderBy(x => x), journal.Select(x => x.Id).Distinct().OrderBy(x => x));
            // From nine days after the base date nothing was recorded, so the page is empty.
            Assert.Empty(dao.GetRegisterCarJournalWithDeregestration(false, false, false, Current.Inspectorate_Id, March.AddDays(9), null, 0, 10, null, "Id", out count));
        }

        [Fact]
        public void Register_of_cars_issued_by_plate_whole_or_paged()
        {
            int count;
            Assert.Equal(new[] { first.Id }, Ids(dao.GetByGRZ(Current.Inspectorate)));
            // A null inspectorate needs the cast to pick this overload, and still returns first.
            Assert.Equal(new[] { first.Id }, Ids(dao.GetByGRZ((Inspectorate)null)));
            Assert.Equal(new[] { first.Id }, Ids(dao.GetForRegisterGetByGRZ(null, 0, 5, "Id", " AND Number = 1", out count)));
            // Filtering on Number = 2 leaves no plate-issued car, and count is 0.
            Assert.Empty(dao.GetForRegisterGetByGRZ(Current.Inspectorate, 0, 5, "Id", " AND Number = 2", out count));
            Assert.Equal(0, count);
        }

        [Fact]
        public void UpdateCacheCar_copies_the_current_leasing_into_the_car_row()
        {
            var company = Store(new LeasingCompany { Name = "Агролизинг", IsActive = true, Inspectorate = Current.Inspectorate });
            first.Leasing = Store(new Leasing { Car = first, LeasingCompany = company, ContractNumber = "Д-1", StartDate = March });
            // The removal's date and reason belong to first's current leasing, whose end date the
            // cache takes from the removal.
            Store(new LeasingRemoval { Leasing_Id = first.Leasing.Id, Inspectorate_Id = Current.Inspectorate_Id, RemovalDate = March.AddDays(1), RemovalReason = "Выкуп" });

            // Copies first's current leasing company name, contract number, start date and removal
            // date into columns of its CarSet row.
            new LeasingDAO(Uow).UpdateCacheCar(first.Id);

            // Aliases map the cached CarSet columns onto Leasing properties so a raw query can
            // read them back.
            var row = Uow.ExecuteQuery<Leasing>("SELECT LeasingCompany AS Note, LeasingContractNumber AS ContractNumber, LeasingStartDate AS StartDate, LeasingRemovalDate AS EndDate FROM CarSet WHERE Id = {0}", first.Id).Single();
            Assert.Equal(new object[] { "Агролизинг", "Д-1", March, March.AddDays(1) }, new object[] { row.Note, row.ContractNumber, row.StartDate, row.EndDate });
            // Second has no leasing, so its cached company column stays null.
            Assert.Null(Uow.ExecuteQuery<string>("SELECT LeasingCompany FROM CarSet WHERE Id = {0}", second.Id).Single());
        }
    }
}
