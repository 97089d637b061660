/*
 * Tests how CarOperationDAO and CarOperationWebDAO save, read, list and delete car operations, and
 * how a machine's category is chosen. The constructor stores one tractor mark that every new car
 * uses. Document wraps a stored blank in an operation document. Registration saves a type 8
 * operation through SaveRegistrationOperation and fails on any error text. Writes go through the
 * shared dao and its Uow, while most results are read back through a separate UnitOfWork. Deletion
 * tests add dependent records one at a time to pin each refusal message, and what a successful
 * delete removes or keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class CarOperationTests : DatabaseTest
    {
        /// <summary>
        /// Fixed operation date. Later operations are March plus days, so sort orders and
        /// last-operation look-ups can be asserted.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10);
        private readonly Mark mark;
        private readonly CarOperationDAO dao;

        public CarOperationTests()
        {
            // Tractor group, wheeled mover, current inspectorate: the mark that every car saved by
            // Registration points to.
            mark = Store(new Mark { CarName = new CarName { MarkGroup_Id = MarkGroupConsts.Tractor }, MoverType_Id = MoverTypeConsts.Wheeled, Inspectorate_Id = Current.Inspectorate_Id });
            // Used for writes. Reads that must show saved state use a DAO over a new UnitOfWork.
            dao = new CarOperationDAO(Uow);
        }

        /// <summary>
        /// Stores a blank with the given serie and number. A code, when given, becomes an internal
        /// subtype with SubtypeType 2, which the first test expects to reappear as GrzCode and
        /// SubtypeTypeGRZ. The OperationSpecialDocument itself is not stored here; it is saved with
        /// the operation, as the loaded count of 3 shows.
        /// </summary>
        private OperationSpecialDocument Document(long type, string serie, int number, string code = null)
        {
            var block = new SpecialDocumentBlock { Serie = serie, InternalSubtype = code == null ? null : new InternalSubtype { Code = code, SubtypeType = 2 } };
            return new OperationSpecialDocument { SpecialDocumentType_Id = type, SpecialDocument = Store(new SpecialDocument { SpecialDocumentBlock = block, Number = number }) };
        }

        /// <summary>
        /// Saves a new car of the fixture mark with a type 8 operation, engine model Д-240 and 55.2
        /// kW, the same way the first test does, and fails the test on any error text.
        /// </summary>
        private CarOperation Registration(string workNumber = "W-1", params OperationSpecialDocument[] documents)
        {
            var operation = new CarOperation { OperationType_Id = 8, OperationDate = March, Car = new Car { Mark_Id = mark.Id }, WorkNumber = workNumber, EngineModelName = "Д-240", EnginePowerKW = 55.2m };
            foreach (var document in documents)
                operation.OperationSpecialDocument.Add(document);
            string error;
            dao.SaveRegistrationOperation(operation, false, out error, 0, null, null, null);
            Assert.Null(error);
            return operation;
        }

        [Fact]
        public void SaveRegistrationOperation_copies_the_documents_numbers_the_car_and_loads_back()
        {
            // Two persons share number 77. The save must choose the active one, not the inactive
            // later version.
            var person = Store(new Person { Number = 77, IsActive = true });
            Store(new Person { Number = 77, IsActive = false, Version = 2 });
            var operation = new CarOperation { OperationType_Id = 8, OperationDate = March, Car = new Car { Mark_Id = mark.Id }, EngineModelName = "Д-240", EnginePowerKW = 55.2m, EPGUStatement_Id = "E-1" };
            foreach (var document in new[] { Document(PlatformSpecialDocumentTypeConsts.Psm, "ТС", 123), Document(PlatformSpecialDocumentTypeConsts.Svr, "СВ", 456), Document(PlatformSpecialDocumentTypeConsts.Grz, "АВ", 77, "50") })
                operation.OperationSpecialDocument.Add(document);
            string error;

            // As asserted below, 77 selects the owner by person number, 900 becomes the payment
            // document of a PaidAction, and 31 becomes the charge of a GISGMPChargeReference.
            dao.SaveRegistrationOperation(operation, false, out error, 77, 900, 31, null);
            // A second registration, to show that car numbers are handed out in saving order: 1,
            // then 2.
            var second = Registration("W-2");

            Assert.Null(error);
            // Serie and number of each blank are copied onto the operation. The plate's code 50
            // and SubtypeTypeGRZ 2 come from its internal subtype.
            Assert.Equal(new object[] { "ТС", 123, "СВ", 456, "АВ", 77, "50", 2 }, new object[] { operation.PsmSerie, operation.PsmNumber, operation.SvrSerie, operation.SvrNumber, operation.GrzSerie, operation.GrzNumber, operation.GrzCode, operation.SubtypeTypeGRZ });
            Assert.Equal(new long?[] { 1, 2 }, new[] { operation.Car.Number, second.Car.Number });
            // The car's LastDateEdit is set to the operation date.
            Assert.Equal(March, operation.Car.LastDateEdit);
            Assert.Equal(person.Id, operation.Person_Id);
            Assert.Equal(Current.Inspector_Id, operation.Inspector_Id);
            var check = new UnitOfWork(false);
            var loaded = new CarOperationDAO(check).GetById(operation.Id);
            Assert.Equal(3, loaded.OperationSpecialDocument.Count);
            Assert.Equal(900, loaded.PaidAction.Single().PaymentDocument_Id);
            Assert.Equal(31, check.DbSet<GISGMPChargeReference>().Single().Charge_Id);
            // Both registrations name engine model Д-240, but only one EngineModel row exists, so
            // an existing model is reused.
            Assert.Single(check.DbSet<EngineModel>());
            Assert.Equal(operation.Id, new CarOperationDAO(new UnitOfWork(false)).GetByEPGUStatementId("E-1").Id);
            Assert.Null(dao.GetByEPGUStatementId("E-2"));
            // GetById of a missing id throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => dao.GetById(-1));
        }

        [Fact]
        public void Save_of_a_change_clears_the_documents_it_no_longer_has_and_keeps_the_car_number()
        {
            // Registered with a plate document; the list is then emptied and the operation saved
            // again through Save.
            var operation = Registration("W-1", Document(PlatformSpecialDocumentTypeConsts.Grz, "АВ", 77, "50"));
            operation.OperationSpecialDocument.Clear();
            string error;

            dao.Save(operation, Current.Inspector_Id, true, out error, 0, null, null, null);

            Assert.Null(error);
            // Plate fields are cleared because no plate document is left, while the car keeps the
            // number 1 it got at registration.
            Assert.Null(operation.GrzSerie);
            Assert.Null(operation.GrzCode);
            Assert.Equal(1, new CarDAO(new UnitOfWork(false)).GetById(operation.Car_Id.Value).Number);
        }

        [Fact]
        public void Save_refuses_a_car_without_mark_and_returns_database_errors_as_the_message()
        {
            string error;
            // A car with no mark throws InvalidOperationException rather than giving an error
            // text.
            Assert.Throws<InvalidOperationException>(() => dao.Save(new CarOperation { OperationType_Id = 8, Car = new Car() }, Current.Inspector_Id, false, out error, 0, null, null, null));

            // Operation type 999 has no row to refer to, so the database rejects the insert. Save
            // returns that failure as the error text instead of throwing.
            dao.Save(new CarOperation { OperationType_Id = 999, Car = new Car { Mark_Id = mark.Id } }, Current.Inspector_Id, false, out error, 0, null, null, null);

            Assert.Contains("FOREIGN KEY", error);
        }

        [Fact]
        public void GetCarOperations_lists_registrations_changes_and_deregistrations_of_a_car()
        {
            // One car with a registration, a change a day later and a deregistration two days
            // later. The second car's registration checks that results are limited to carId.
            var registration = Registration();
            var change = Store(new CarOperation { OperationType_Id = 25, Car_Id = registration.Car_Id, Inspector_Id = Current.Inspector_Id, OperationDate = March.AddDays(1) });
            var deregistration = Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = registration.Car, Inspector_Id = Current.Inspector_Id, OperationDate = March.AddDays(2) });
            Registration("W-2");
            var reader = new CarOperationWebDAO(new UnitOfWork(false));
            var carId = registration.Car_Id.Value;

            Assert.Equal(new[] { registration.Id, change.Id, deregistration.Id }, reader.GetCarOperations(carId).Select(x => x.Id).OrderBy(x => x));
            // Without deregistrations only the change and the registration remain, and
            // GetCountOperations counts the same two.
            Assert.Equal(new[] { change.Id, registration.Id }, reader.GetCarOperationsWhithoutDeregistration(carId).Select(x => x.Id).OrderByDescending(x => x));
            Assert.Equal(2, reader.GetCountOperations(carId));
            // Sorted by OperationDate descending: deregistration, change, registration.
            Assert.Equal(new[] { deregistration.Id, change.Id, registration.Id }, reader.GetCarOperations(carId, "OperationDate DESC", "", null, null).Select(x => x.Id));
            // A search on OperationType_Id keeps one type: 25 gives the change and 14 the
            // deregistration. The second call also shows that null sort and paging arguments are
            // accepted.
            Assert.Equal(new[] { change.Id, deregistration.Id }, reader.GetCarOperations(carId, "OperationDate DESC", "",
                new Dictionary<string, SearchItem> { { "OperationType_Id", new SearchItem { Value = "25" } } }, null)
                .Concat(reader.GetCarOperations(carId, null, null, new Dictionary<string, SearchItem> { { "OperationType_Id", new SearchItem { Value = "14" } } }, null)).Select(x => x.Id).Distinct());
            Assert.Equal(Current.Inspectorate_Id, reader.GetFirstInspectorateIdOperationForCurrentCar(carId));
            // A car with no operations gives null. GetCarIdByCarOperationId of a missing id
            // throws.
            Assert.Null(reader.GetFirstInspectorateIdOperationForCurrentCar(-1));
            Assert.Equal(carId, reader.GetCarIdByCarOperationId(change.Id));
            Assert.Throws<InvalidOperationException>(() => reader.GetCarIdByCarOperationId(-1));
        }

        [Fact]
        public void Psm_and_Svr_history_and_the_last_operation_that_issued_an_Svr()
        {
            // A registration with Psm ТС 1 and Svr СВ 5, then a change three days later that
            // carries the same Svr.
            var registration = Registration("W-1", Document(PlatformSpecialDocumentTypeConsts.Psm, "ТС", 1), Document(PlatformSpecialDocumentTypeConsts.Svr, "СВ", 5));
            var change = Store(new CarOperation { OperationType_Id = 25, Car_Id = registration.Car_Id, Inspector_Id = Current.Inspector_Id, OperationDate = March.AddDays(3), SvrSerie = "СВ", SvrNumber = 5 });
            var reader = new CarOperationDAO(new UnitOfWork(false));

            var history = reader.GetCarPsmSvr(registration.Car_Id.Value);

            // History lists the operations in date order with their type names.
            Assert.Equal(new[] { registration.Id, change.Id }, history.Select(x => x.OperationId));
            Assert.Equal(new[] { "Регистрация", "Внесение изменений" }, history.Select(x => x.OperationType));
            Assert.Equal(1, history[0].PsmNumber);
            // Both operations carry СВ 5 and the later change is returned. An Svr that no
            // operation has gives null.
            Assert.Equal(change.Id, reader.GetLastSvrRegistartionOperation(registration.Car_Id.Value, "СВ", 5).Id);
            Assert.Null(reader.GetLastSvrRegistartionOperation(registration.Car_Id.Value, "СВ", 6));
        }

        [Fact]
        public void DeleteChangeOperation_refuses_while_the_car_is_archived_or_checked_or_pledged()
        {
            var registration = Registration();
            var change = Store(new CarOperation { OperationType_Id = 25, Car_Id = registration.Car_Id, Inspector_Id = Current.Inspector_Id });
            var aggregateRemoval = Store(new CarOperation { OperationType_Id = PlatformOperationTypeConsts.CarAggregateWithoutPsmOperation, Car_Id = registration.Car_Id, Inspector_Id = Current.Inspector_Id });
            // A checkup tied to the change is the first cause of refusal. Each later cause is
            // added on top, and only the checkup is ever removed.
            var checkup = Store(new CheckupRegisteredCarOperation { OperationType_Id = 40, Inspector_Id = Current.Inspector_Id, CarOperation_Id = change.Id });

            Assert.Equal("По машине имеются записи технического осмотра. Удаление операции запрещено.", Assert.Throws<ApplicationException>(() => dao.DeleteChangeOperation(change)).Message);
            // The checkup is removed so that the pledge check is reached next.
            Uow.DbSet<DAL.Registration.Operation>().Remove(checkup);
            Store(new MortgagedCar { CarOperation = change, MortgageOperation = new MortgageOperation { OperationType_Id = 8, Inspector_Id = Current.Inspector_Id } });
            Assert.Equal("По машине имеются записи регистрации залога. Удаление операции запрещено.", Assert.Throws<ApplicationException>(() => dao.DeleteChangeOperation(change)).Message);
            // Once the car is deregistered, the archive rule refuses the change although the
            // pledge still exists.
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = registration.Car, Inspector_Id = Current.Inspector_Id });
            Assert.Equal("По машине в архиве разрешено удаление только операции снятия с учета и операций снятия агрегатов без отметок в ПСМ.",
                Assert.Throws<ApplicationException>(() => dao.DeleteChangeOperation(change)).Message);

            // The aggregate removal without Psm marks is one of the operations the archive rule
            // allows, so it is deleted.
            dao.DeleteChangeOperation(aggregateRemoval);

            // The registration and the change remain counted. The deregistration is not counted,
            // as GetCountOperations showed above.
            Assert.Equal(2, new CarOperationDAO(new UnitOfWork(false)).GetCountOperations(registration.Car_Id.Value));
        }

        [Fact]
        public void DeleteChangeOperation_removes_the_operation_its_scans_charge_links_and_portal_link()
        {
            var registration = Registration();
            var change = Store(new CarOperation { OperationType_Id = 25, Car_Id = registration.Car_Id, Inspector_Id = Current.Inspector_Id });
            // The change gets an aggregate document with a scan, found by Object_Id and
            // ObjectType, plus a charge link and a portal application.
            var document = Store(new AggregateDocument { CarOperation = change });
            Store(new Photocopy { Object_Id = document.Id, ObjectType = "AggregateDocument" });
            Store(new GISGMPChargeReference { Operation_Id = change.Id, Charge_Id = 5 });
            var application = Store(new EPGURegistrationCar { Operation_Id = change.Id });

            dao.DeleteChangeOperation(change);

            var check = new UnitOfWork(false);
            Assert.Equal(new[] { registration.Id }, check.DbSet<CarOperation>().Select(x => x.Id));
            Assert.Empty(check.DbSet<Photocopy>());
            Assert.Empty(check.DbSet<AggregateDocument>());
            Assert.Empty(check.DbSet<GISGMPChargeReference>());
            // The portal application is kept but loses its link to the deleted operation.
            Assert.Null(check.DbSet<EPGURegistrationCar>().Single(x => x.Id == application.Id).Operation_Id);
        }

        [Fact]
        public void DeleteRegistrationOperation_refuses_while_the_car_has_dependent_records()
        {
            var registration = Registration();
            var car = registration.Car;
            var refusals = new List<string>();
            // Each call expects a refusal and records its message, so one list pins all messages
            // in order.
            Action attempt = () => refusals.Add(Assert.Throws<ApplicationException>(() => dao.DeleteRegistrationOperation(registration)).Message);

            // Records are added one at a time and all stay. Each new record still changes the
            // message, so DeleteRegistrationOperation checks them in reverse of this order:
            // changes first, departures last.
            Store(new CarDeparture { Car = car });
            attempt();
            Store(new PresentmentObjectViolation { Car = car });
            attempt();
            Store(new PrescriptionObjectViolation { Car = car });
            attempt();
            Store(new AdmonishmentObjectViolation { Car = car });
            attempt();
            Store(new CarConstraint { Car = car, ConstraintDate = March });
            attempt();
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = car, Inspector_Id = Current.Inspector_Id });
            attempt();
            Store(new CarOperation { OperationType_Id = 25, Car = car, Inspector_Id = Current.Inspector_Id });
            attempt();

            Assert.Equal(new[] { "По машине имеются убытия. Удаление операции запрещено.", "По машине имеются представления. Удаление операции запрещено.",
                "По машине имеются предписания. Удаление операции запрещено.", "По машине имеются предостережения. Удаление операции запрещено.",
                "По машине имеются ограничения. Удаление операции запрещено.", "Запрещено удалять операцию регистрации, пока не удалена операция снятия.",
                "Запрещено удалять операцию регистрации, пока не удалены все операции изменения." }, refusals);
        }

        [Fact]
        public void DeleteRegistrationOperation_removes_the_operation_the_car_its_documents_and_their_scans()
        {
            // A never-registered car and another registered car must both survive the delete.
            var unregistered = Store(new Car());
            var registration = Registration("W-1", Document(PlatformSpecialDocumentTypeConsts.Psm, "ТС", 1));
            var other = Registration("W-2");
            // Leasing, Osago and ownership document of the car, each given a scan like the
            // registration itself.
            var leasing = Store(new Leasing { Car = registration.Car, StartDate = March });
            var osago = Store(new Osago { Car = registration.Car });
            var ownership = Store(new OwnershipDocument { Car = registration.Car });
            foreach (var scan in new[] { Tuple.Create(registration.Id, "CarOperation"), Tuple.Create(leasing.Id, "Leasing"), Tuple.Create(osago.Id, "Osago"), Tuple.Create(ownership.Id, "OwnershipDocument") })
                Store(new Photocopy { Object_Id = scan.Item1, ObjectType = scan.Item2 });

            dao.DeleteRegistrationOperation(registration);

            var check = new UnitOfWork(false);
            // Only the deleted registration's car is gone, together with its Psm document link,
            // all four scans and the Osago row.
            Assert.Equal(new[] { unregistered.Id, other.Car_Id.Value }, check.DbSet<Car>().Select(x => x.Id).OrderBy(x => x));
            Assert.Equal(new[] { other.Id }, check.DbSet<CarOperation>().Select(x => x.Id));
            Assert.Empty(check.DbSet<Photocopy>());
            Assert.Empty(check.DbSet<Osago>());
            Assert.Empty(check.DbSet<OperationSpecialDocument>());
        }

        [Fact]
        public void GetCategory_follows_the_mark_group_mover_type_power_and_mass()
        {
            // Builds an operation for a mark of the given group, mover type and mass, with the
            // given engine power.
            Func<long, long?, decimal?, decimal, long?> category = (group, mover, power, mass) => dao.GetCategory(new CarOperation
            {
                EnginePowerKW = power,
                Car = new Car { Mark = new Mark { MoverType_Id = mover, Mass = mass, CarName = new CarName { MarkGroup_Id = group } } }
            });

            // A mark with no CarName, or the trailer group, gives no category.
            Assert.Null(dao.GetCategory(new CarOperation { Car = new Car { Mark = new Mark() } }));
            Assert.Null(category(MarkGroupConsts.Trailer, null, 100, 0));
            Assert.Equal(CategoryConsts.F, category(MarkGroupConsts.Agricultural, MoverTypeConsts.Wheeled, 100, 0));
            Assert.Equal(CategoryConsts.AI, category(MarkGroupConsts.Moto, MoverTypeConsts.Wheeled, 100, 0));
            // Power bounds as pinned: a tractor with 25.69 kW or no power is B, 25.7 kW wheeled is
            // C, 110.30 kW wheeled is D, and 200 kW caterpillar is E.
            Assert.Equal(CategoryConsts.B, category(MarkGroupConsts.Tractor, MoverTypeConsts.Catterpillar, 25.69m, 0));
            Assert.Equal(CategoryConsts.B, category(MarkGroupConsts.Tractor, MoverTypeConsts.Wheeled, null, 0));
            Assert.Equal(CategoryConsts.C, category(MarkGroupConsts.Tractor, MoverTypeConsts.Wheeled, 25.7m, 0));
            Assert.Equal(CategoryConsts.D, category(MarkGroupConsts.Tractor, MoverTypeConsts.Wheeled, 110.30m, 0));
            Assert.Equal(CategoryConsts.E, category(MarkGroupConsts.Tractor, MoverTypeConsts.Catterpillar, 200, 0));
            // For road-building and other groups mass decides: 3500.01 gives AIII, while exactly
            // 3500 gives AI.
            Assert.Equal(CategoryConsts.AIII, category(MarkGroupConsts.RoadBuilding, null, 200, 3500.01m));
            Assert.Equal(CategoryConsts.AI, category(MarkGroupConsts.Other, null, 200, 3500));
        }

        [Fact]
        public void GetFullEmpoweredName_reads_the_juridical_person_with_the_id_given()
        {
            var person = Store(new JuridicalPerson { Number = 5, FullEmpoweredName = "Иванов Иван Иванович" });

            Assert.Equal("Иванов Иван Иванович", dao.GetFullEmpoweredName(person.Id));
            // An id with no juridical person throws NullReferenceException rather than returning
            // null.
            Assert.Throws<NullReferenceException>(() => dao.GetFullEmpoweredName(-1));
        }
    }
}
