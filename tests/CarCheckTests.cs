/*
 * Tests how the registration DAOs and RegistrationHelper find a car by its numbers. They cover the
 * register view of one car, duplicate-number checks against registered cars, thefts and the
 * restriction register, archive and plate look-ups, plate history and operation dates, yearly
 * checkup counts and the portal registration check. The constructor stores one owner, one car and
 * its registration, and every test shares them. Tests then add thefts, restrictions, later
 * operations or a deregistration and assert what each look-up returns. Deregister takes the car
 * off the active register, so each test calls it only after the assertions that need the car
 * registered.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Core.Data.Domain.EPGU.Arguments;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration.Helper;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class CarCheckTests : DatabaseTest
    {
        /// <summary>
        /// Fixed operation date. The helpers offset it by whole days, so expected dates can be
        /// written as March plus days, and its year is the one CheckupByOwnerOnYear is asked for.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10);
        private readonly Person owner;
        private readonly Car car;
        /// <summary>
        /// Kept for the checkup test, which links a checkup to this registration.
        /// </summary>
        private readonly CarOperation registration;

        public CarCheckTests()
        {
            owner = Store(new Person { Number = 77, Name = "ООО Поле" });
            car = Store(new Car { VIN = "VIN1", Mark = new Mark { Name = "МТЗ-82" }, PsmSerie = "ТС", PsmNumber = 123 });
            // Type 8 is the type CarOperationTests shows named Регистрация. Plate number 77 and
            // Psm number 123 give the expected texts 0077 АВ 50 and ТС 000123, padded with zeros
            // to four and six digits.
            registration = Operation(car, 8, March, "W-1", grz: 77, psm: 123);
        }

        /// <summary>
        /// Stores an operation for the fixture owner and current inspector. The engine number is E-
        /// plus the work number, so W-1 gives E-W-1, which later engine look-ups search for. Plate
        /// serie and code, or Psm serie, are set only when that number is given.
        /// </summary>
        private CarOperation Operation(Car of, long type, DateTime date, string workNumber, int? grz = null, int? psm = null, string reissue = null)
        {
            return Store(new CarOperation { OperationType_Id = type, Car = of, OperationDate = date, Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id, WorkNumber = workNumber,
                EngineNumber = "E-" + workNumber, GrzNumber = grz, GrzSerie = grz == null ? null : "АВ", GrzCode = grz == null ? null : "50", PsmSerie = psm == null ? null : "ТС", PsmNumber = psm, ReissueGRZ = reissue });
        }

        /// <summary>
        /// Stores a deregistration five days after March. After it, the look-ups below treat the
        /// car as archived and no longer on the register.
        /// </summary>
        private void Deregister(Car of)
        {
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = of, OperationDate = March.AddDays(5), Inspector_Id = Current.Inspector_Id });
        }

        [Fact]
        public void GetByCarId_reads_the_car_register_row()
        {
            var view = new CarViewDAO(Uow).GetByCarId(car.Id);

            // IsArchive is false because there is no deregistration yet. The number is written as
            // 77L because object arrays compare with Equals, so an int would not equal the view's
            // long.
            Assert.Equal(new object[] { "0077 АВ 50", "ТС 000123", "ООО Поле", 77L, "W-1", "МТЗ-82", March, false },
                new object[] { view.IssuedGrz, view.CurrentPsm, view.PersonName, view.PersonNumber, view.WorkNumber, view.Mark, view.RegistrationDate, view.IsArchive });
            // An id with no car gives null, not an exception.
            Assert.Null(new CarViewDAO(Uow).GetByCarId(-1));
        }

        [Fact]
        public void CarDAO_CheckNumbers_of_a_VIN_reports_the_registered_then_stolen_then_restricted_car()
        {
            var dao = new CarDAO(Uow);
            string message;

            // A VIN of a car on the register returns its CarView. The message names owner, plate
            // and mark, then asks whether to open the card.
            Assert.Equal(car.Id, ((CarView)dao.CheckNumbers(new Car { VIN = "VIN1" }, "VIN", out message)).Car_Id);
            Assert.Equal("В базе регистрации обнаружена машина с совпадающим VIN." + Environment.NewLine + "Владелец ООО Поле" + Environment.NewLine
                + "г/н 0077 АВ 50, марка МТЗ-82." + Environment.NewLine + "Открыть?", message);
            // VIN2 is both stolen and restricted, and the Stealing is returned, so a theft is
            // reported before the restriction register.
            Store(new Stealing { VIN = "VIN2", OwnerName = "Иванов" });
            Store(new CarConstraintRegister { VIN = "VIN2" });
            Assert.IsAssignableFrom<Stealing>(dao.CheckNumbers(new Car { VIN = "VIN2" }, "VIN", out message));
            Assert.StartsWith("В угоне обнаружена машина с совпадающим VIN.", message);
            Store(new CarConstraintRegister { VIN = "VIN3" });
            Assert.IsAssignableFrom<CarConstraintRegister>(dao.CheckNumbers(new Car { VIN = "VIN3" }, "VIN", out message));
            Assert.StartsWith("В реестре ограничений ТС обнаружена", message);
            // A VIN of 000 gives null and no message although a theft with it is stored, so that
            // value is not checked as a number.
            Store(new Stealing { VIN = "000" });
            Assert.Null(dao.CheckNumbers(new Car { VIN = "000" }, "VIN", out message));
            Assert.Null(message);
            // An unknown field name returns null with an error text instead of throwing.
            Assert.Null(dao.CheckNumbers(new Car { VIN = "VIN1" }, "Grz", out message));
            Assert.Equal("Произошла ошибка при проверке номеров. Неизвестное наименование поля машины для проверки: Grz", message);
            Assert.Equal(car.Id, ((CarView)dao.CheckNumbersWithoutStealing(new Car { VIN = "VIN1" }, "VIN", out message)).Car_Id);
            // CheckNumbersWithoutStealing still finds the registered car but returns null for
            // VIN2, so it reports neither the theft nor the restriction of that VIN.
            Assert.Null(dao.CheckNumbersWithoutStealing(new Car { VIN = "VIN2" }, "VIN", out message));
            Deregister(car);
            // After deregistration the VIN is no longer reported: only cars on the register count
            // here.
            Assert.Null(dao.CheckNumbers(new Car { VIN = "VIN1" }, "VIN", out message));
        }

        [Fact]
        public void CarDAO_CheckNumbers_of_a_discarded_Psm_or_Svr_reports_cars_thefts_and_stolen_blanks()
        {
            var dao = new CarDAO(Uow);
            string message;
            // A car with no operation that holds discarded Psm ТС 500, to show such cars are found
            // too.
            var held = Store(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 500 });

            // Discarded Psm ТС 123 matches the Psm of the registered car's operation, and the
            // message speaks of the passport of the machine.
            Assert.Equal(car.Id, ((CarView)dao.CheckNumbers(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 123 }, "DiscardPsmNumber", out message)).Car_Id);
            Assert.Contains("паспортом самоходной машины", message);
            // Checking through the DiscardPsmSerie field finds the car with ТС 500, not the
            // registered ТС 123, so serie and number are compared as a pair.
            Assert.Equal(held.Id, ((CarView)dao.CheckNumbers(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 500 }, "DiscardPsmSerie", out message)).Car_Id);
            Store(new Stealing { PsmSerie = "ТС", PsmNumber = 600 });
            Assert.IsAssignableFrom<Stealing>(dao.CheckNumbers(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 600 }, "DiscardPsmNumber", out message));
            // A stolen block ТС 700 to 799. Number 799 at the end of the range is found and the
            // message names the range, while 800, just past it, is not.
            Store(new StealingSpecialDocument { Serie = "ТС", StartNumber = 700, EndNumber = 799, Subtype = new Subtype { Name = "ПСМ", SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.Psm } });
            Assert.IsAssignableFrom<StealingSpecialDocument>(dao.CheckNumbers(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 799 }, "DiscardPsmNumber", out message));
            Assert.Equal("В хищении обнаружен блок ПСМ с совпадающими серией и номером ТС 700 - 799. Открыть карточку похищенной спецпродукции?", message);
            Assert.Null(dao.CheckNumbers(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 800 }, "DiscardPsmNumber", out message));
            // With no number given, nothing is reported.
            Assert.Null(dao.CheckNumbers(new Car { DiscardPsmSerie = "ТС" }, "DiscardPsmNumber", out message));
            // A discarded Svr is matched against the Svr serie and number kept in the restriction
            // register.
            Store(new CarConstraintRegister { SvrSerie = "СВ", SvrNumber = 9 });
            Assert.IsAssignableFrom<CarConstraintRegister>(dao.CheckNumbers(new Car { DiscardSvrSerie = "СВ", DiscardSvrNumber = 9 }, "DiscardSvrNumber", out message));
            Assert.Contains("совпадающим  свидетельством о регистрации", message);
        }

        [Fact]
        public void CarOperationDAO_CheckNumbers_reports_thefts_first_then_other_registered_cars()
        {
            var dao = new CarOperationDAO(Uow);
            string message;
            // Theft by engine number E-9, reported by CheckNumbers ahead of any registered car.
            Store(new Stealing { EngineNumber = "E-9" });

            Assert.IsAssignableFrom<Stealing>(dao.CheckNumbers(new CarOperation { EngineNumber = "E-9" }, "EngineNumber", out message));
            Assert.Contains("номером двигателя", message);
            // Car_Id 0 means the operation is tied to no car, so the registered car with W-1 is
            // reported. With the car's own id, on the next line, the match is the car itself and
            // null is returned.
            Assert.Equal(car.Id, ((CarView)dao.CheckNumbers(new CarOperation { Car_Id = 0, WorkNumber = "W-1" }, "WorkNumber", out message)).Car_Id);
            Assert.Null(dao.CheckNumbers(new CarOperation { Car_Id = car.Id, WorkNumber = "W-1" }, "WorkNumber", out message));
            // Passing false as the last argument makes the same W-1 look-up return null.
            Assert.Null(dao.CheckNumbers(new CarOperation { Car_Id = 0, WorkNumber = "W-1" }, "WorkNumber", out message, false));
            // б/н counts as no work number, giving a null result and no message.
            Assert.Null(dao.CheckNumbers(new CarOperation { Car_Id = 0, WorkNumber = "б/н" }, "WorkNumber", out message));
            Assert.Null(message);
            // Car_Id is not a number field, so an error text is returned instead of a match.
            Assert.Null(dao.CheckNumbers(new CarOperation { Car_Id = 0 }, "Car_Id", out message));
            Assert.Equal("Произошла ошибка при проверке номеров. Неизвестное наименование поля номерного агрегата: Car_Id", message);
            // Unlike CheckNumbers, CheckNumbersWithoutStealing reports the car even when the
            // operation carries that car's own id. The stolen engine E-9 on the next line is not
            // reported.
            Assert.Equal(car.Id, ((CarView)dao.CheckNumbersWithoutStealing(new CarOperation { Car_Id = car.Id, EngineNumber = "E-W-1" }, "EngineNumber", out message)).Car_Id);
            Assert.Null(dao.CheckNumbersWithoutStealing(new CarOperation { EngineNumber = "E-9" }, "EngineNumber", out message));
            Deregister(car);
            Assert.Null(dao.CheckNumbersWithoutStealing(new CarOperation { WorkNumber = "W-1" }, "WorkNumber", out message));
        }

        [Fact]
        public void Archive_look_ups_find_deregistered_cars_by_work_number_and_Psm()
        {
            var dao = new CarOperationDAO(Uow);
            // While the car is registered, the archive look-ups find nothing by work number W-1 or
            // Psm ТС 123.
            Assert.Null(dao.CheckWorkNumberOnArchive("W-1"));
            Assert.Null(dao.CheckPsmOnArchive("ТС", 123));
            // CheckPsmForRegestration looks at the discarded Psm of cars: number 1 is held by
            // none, and number 5 by the car stored next.
            Assert.Null(dao.CheckPsmForRegestration(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 1 }));
            var held = Store(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 5 });
            Assert.Equal(held.Id, dao.CheckPsmForRegestration(new Car { DiscardPsmSerie = "ТС", DiscardPsmNumber = 5 }).Id);

            Deregister(car);

            // After deregistration the same work number and Psm are found in the archive.
            Assert.Equal(car.Id, ((CarView)dao.CheckWorkNumberOnArchive("W-1")).Car_Id);
            Assert.Equal(car.Id, ((CarView)dao.CheckPsmOnArchive("ТС", 123)).Car_Id);
            // A blank serie, or a dash as work number, gives null instead of a match.
            Assert.Null(dao.CheckPsmOnArchive(" ", 123));
            Assert.Null(dao.CheckWorkNumberOnArchive("-"));
        }

        [Fact]
        public void Plate_look_ups_prefer_active_and_newest_registrations()
        {
            var dao = new CarOperationDAO(Uow);
            // A second inspectorate, to show that GetCarIdByGrz searches only the inspectorate it
            // is given.
            var other = Store(new Inspectorate { Code = 12 });

            // The plate is passed in the spaced form built from number 77, serie АВ and code 50.
            Assert.Equal(car.Id, dao.GetCarIdByGrz("0077 АВ 50", "x", Current.Inspectorate_Id).Car_Id);
            Assert.Null(dao.GetCarIdByGrz("0077 АВ 50", "x", other.Id));
            Assert.Equal(car.Id, dao.GetCarIdByGrzAllInspectorate("x", "0077 АВ 50").Car_Id);
            Assert.Equal(car.Id, dao.GetCarIdByGrzAndPersonId("0077 АВ 50", owner.Id, Current.Inspectorate_Id).Car_Id);
            Assert.Equal(car.Id, dao.GetCarIdByGrzAndPersonIdAllInspectorate("0077 АВ 50", owner.Id).Car_Id);
            // An owner id with no person gives null.
            Assert.Null(dao.GetCarIdByGrzAndPersonIdAllInspectorate("0077 АВ 50", -1));
            Deregister(car);
            // The successor car is registered six days after March, after the first car's
            // deregistration, with the same work number and owner but no plate.
            var successor = Store(new Car());
            Operation(successor, 8, March.AddDays(6), "W-1");
            // With W-1, the successor's active registration is returned although it has no plate.
            // With W-2, which no car has, the deregistered car that held the plate is returned.
            Assert.Equal(successor.Id, dao.GetCarIdByGrzAndPersonNumberAllInspectorate("0077 АВ 50", 77, "W-1").Car_Id);
            Assert.Equal(car.Id, dao.GetCarIdByGrzAndPersonNumberAllInspectorate("0077 АВ 50", 77, "W-2").Car_Id);
        }

        [Fact]
        public void Previous_plates_and_the_dates_of_a_cars_operations()
        {
            // The plate the car held before registration. It is saved so the DAO reads it from the
            // database.
            car.DiscardGRZ = "1111 АА 77";
            Uow.SaveChanges();
            // A change a day after March gives plate number 88, written 0088 АВ 50. A reissue two
            // days after March gives 0099 ВВ 50 through ReissueGRZ.
            var change = Operation(car, 25, March.AddDays(1), "W-1", grz: 88);
            var reissue = Operation(car, 25, March.AddDays(2), "W-1", reissue: "0099 ВВ 50");
            Deregister(car);
            var dao = new CarOperationDAO(Uow);

            // The current plate is the reissued one, the latest, even after deregistration.
            Assert.Equal("0099 ВВ 50", dao.GetGrzByCarId(car.Id));
            var unplated = Store(new Car { DiscardGRZ = "1111 АА 77" });
            // A car with no operations gives an empty string, not its DiscardGRZ. After a
            // registration without a plate, DiscardGRZ is returned.
            Assert.Equal("", dao.GetGrzByCarId(unplated.Id));
            Operation(unplated, 8, March, "W-5");
            Assert.Equal("1111 АА 77", dao.GetGrzByCarId(unplated.Id));
            // Three days after March the earlier plate is the change's 0088 АВ 50, not the
            // reissue's ReissueGRZ. At March itself the car's DiscardGRZ 1111 АА 77 is returned
            // rather than the same-day registration's 0077 АВ 50.
            Assert.Equal("0088 АВ 50", dao.GetPreGrz(new CarOperation { Car_Id = car.Id, GrzIssueDate = March.AddDays(3) }));
            Assert.Equal("1111 АА 77", dao.GetPreGrz(new CarOperation { Car_Id = car.Id, GrzIssueDate = March }));
            // An unknown car id gives null.
            Assert.Null(dao.GetPreGrz(new CarOperation { Car_Id = -1 }));
            Assert.Equal(new[] { March }, dao.GetDateRegistrationList(car.Id));
            // Both type 25 operations are listed as change dates. The list is sorted first because
            // its order is not pinned.
            Assert.Equal(new[] { March.AddDays(1), March.AddDays(2) }, dao.GetChangeOperationDateList(car.Id).OrderBy(x => x));
            Assert.Equal(new[] { March.AddDays(5) }, dao.GetDateDeregestrationList(car.Id));
            // A range ending on the reissue date includes the reissue, so the end date counts. A
            // range ending a day earlier finds none.
            Assert.Equal(new[] { reissue.Id }, dao.GetReissueGRZOperation(null, March, March.AddDays(2)).Select(x => x.Id));
            Assert.Empty(dao.GetReissueGRZOperation(Current.Inspectorate_Id, March, March.AddDays(1)));
        }

        [Fact]
        public void CheckupByOwnerOnYear_counts_the_checkups_of_each_owner()
        {
            // One checkup in the asked year, linked to the registration, and one a year earlier
            // with no linked operation. Only the first is counted, giving one row with count 1.
            Store(new CheckupRegisteredCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, OperationDate = March, Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id, CarOperation_Id = registration.Id });
            Store(new CheckupRegisteredCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, OperationDate = March.AddYears(-1), Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id });
            var dao = new CarOperationDAO(Uow);

            var row = dao.CheckupByOwnerOnYear(Current.Inspectorate_Id, 2026, null).Single();

            Assert.Equal(new object[] { owner.Id, 1 }, new object[] { row.Id, row.CheckupCount });
            Assert.Empty(dao.CheckupByOwnerOnYear(null, 2026, 2));
        }

        [Fact]
        public void CheckRegistrationWithoutStealing_answers_by_unit_numbers_or_by_plate()
        {
            // For a registration service code the check goes by unit numbers, here the engine
            // E-W-1. For another code it goes by plate, given here without spaces as 0077АВ50 and
            // still matched.
            var byNumbers = RegistrationHelper.CheckRegistrationWithoutStealing(new CheckRegistrationEPGUArgument { ServiceCode = EPGUServiceCodeConsts.RegistrationList[0], EngineNumber = "E-W-1" });
            var byPlate = RegistrationHelper.CheckRegistrationWithoutStealing(new CheckRegistrationEPGUArgument { ServiceCode = "other", GRZ = "0077АВ50" });
            var unknown = RegistrationHelper.CheckRegistrationWithoutStealing(new CheckRegistrationEPGUArgument { ServiceCode = EPGUServiceCodeConsts.RegistrationList[1], VIN = "VIN9" });

            // The codes are pinned as returned: 3 with a found message by numbers, 2 by plate, and
            // 2 with a not-found message for a VIN not on the register.
            Assert.Equal(new object[] { car.Id, "Машина найдена на учете", 3 }, new object[] { byNumbers.Id, byNumbers.Message, byNumbers.Code });
            Assert.Equal(new object[] { car.Id, 2 }, new object[] { byPlate.Id, byPlate.Code });
            Assert.Equal(new object[] { null, "Машина не найдена на учете", 2 }, new object[] { unknown.Id, unknown.Message, unknown.Code });
            Deregister(car);
            // After deregistration, the plate look-up returns no id and code 3.
            var archived = RegistrationHelper.CheckRegistrationWithoutStealing(new CheckRegistrationEPGUArgument { ServiceCode = "other", GRZ = "0077 АВ 50" });
            Assert.Equal(new object[] { null, 3 }, new object[] { archived.Id, archived.Code });
        }
    }
}
