/*
 * Covers the deregistration and transit-plate issuance DAOs on a live database. The constructor
 * stores an owner, a car, an operation of type 8 carrying the work number and PSM, and a
 * deregistration five days later. The helper saves issuances that point at that deregistration and
 * carry a transit special document. Tests then check eager loading, the lookups by portal
 * statement, car and deregistration, the side effects of deletion, and the web register's paging,
 * search and plate formatting, reading back through fresh units of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class TransitTests : DatabaseTest
    {
        /// <summary>
        /// A fixed moment keeps the day offsets deterministic: the deregistration falls five days
        /// after it and issuances are placed relative to that.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10, 9, 0, 0);
        private readonly Person owner;
        private readonly Car car;
        private readonly CarDeregistrationOperation deregistration;

        public TransitTests()
        {
            owner = Store(new Person { Number = 77 });
            car = Store(new Car { Mark = new Mark { Name = "МТЗ" } });
            // This PSM series and number are what GetByPsm matches as "ТС 000123", and W-1 is the
            // work number the register search returns for both issuances.
            Store(new CarOperation { OperationType_Id = 8, Car = car, OperationDate = March, Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id, WorkNumber = "W-1", PsmSerie = "ТС", PsmNumber = 123 });
            deregistration = Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = car, OperationDate = March.AddDays(5), Inspector_Id = Current.Inspector_Id,
                Person_Id = owner.Id, EPGUStatement_Id = "E-1", DeregistrationReason = new DeregistrationReason { Name = "Продажа" } });
        }

        private TransitIssuance Issuance(DateTime date, int number)
        {
            // Issuances differ only in date and number. The number also goes into the statement
            // id, so "T-1" and "T-2" identify them.
            var issuance = new TransitIssuance { OperationType_Id = 72, OperationDate = date, CarDeregistrationOperation_Id = deregistration.Id, PsmSerie = "ТС", PsmNumber = 123, EPGUStatement_Id = "T-" + number };
            issuance.OperationSpecialDocument.Add(new OperationSpecialDocument { SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.Transit,
                SpecialDocument = new SpecialDocument { Number = number, SpecialDocumentBlock = new SpecialDocumentBlock { Serie = "ТТ", InternalSubtype = new InternalSubtype { Code = "7" } } } });
            string error;
            // A null error is the only success signal checked, and the returned object's Id is
            // then treated as its stored key.
            new TransitIssuanceDAO(Uow).Save(issuance, Current.Inspector_Id, false, out error, 77, 5, null, null);
            Assert.Null(error);
            return issuance;
        }

        [Fact]
        public void Deregistration_is_loaded_resolved_and_deleted_with_its_portal_link_cleared()
        {
            // After the delete, this portal application must still exist with its Operation_Id
            // cleared, as the last assertion checks.
            var application = Store(new EPGURegistrationCar { Operation_Id = deregistration.Id });
            Store(new PaidAction { Operation = deregistration, PaymentDocument_Id = 3 });
            var dao = new CarDeregistrationOperationDAO(new UnitOfWork(false));

            var loaded = dao.GetById(deregistration.Id);
            Assert.Equal("Продажа", loaded.DeregistrationReason.Name);
            Assert.Equal("МТЗ", loaded.Car.Mark.Name);
            Assert.Single(loaded.PaidAction);
            Assert.Equal(deregistration.Id, dao.GetByEPGUStatementId("E-1").Id);
            Assert.Null(dao.GetByEPGUStatementId("E-2"));
            // GetById throws on an unknown id. The car and statement lookups return null instead,
            // and GetCarIdByOperationId returns 0.
            Assert.Throws<InvalidOperationException>(() => dao.GetById(-1));
            Assert.Equal(deregistration.Id, dao.GetByCarId(car.Id).Id);
            Assert.Null(dao.GetByCarId(-1));
            Assert.Equal(car.Id, dao.GetCarIdByOperationId(deregistration.Id));
            Assert.Equal(0, dao.GetCarIdByOperationId(-1));

            dao.DeleteAndCommit(loaded);

            var check = new UnitOfWork(false);
            Assert.Null(new CarDeregistrationOperationDAO(check).GetByCarId(car.Id));
            Assert.Null(check.DbSet<EPGURegistrationCar>().Single(x => x.Id == application.Id).Operation_Id);
        }

        [Fact]
        public void Transit_issuance_is_saved_with_its_plate_loaded_and_found_for_the_deregistration()
        {
            var older = Issuance(March.AddDays(5), 1);
            var newer = Issuance(March.AddDays(6), 2);
            var dao = new TransitIssuanceDAO(new UnitOfWork(false));

            var loaded = dao.GetById(newer.Id);
            // The plate fields are read from the transit special document: the block series, the
            // document number and the subtype code.
            Assert.Equal(new object[] { "ТТ", 2, "7" }, new object[] { loaded.TransitSerie, loaded.TransitNumber, loaded.TransitCode });
            // Code 45 belongs to the current inspector's inspectorate, reached through the
            // inspector who saved the issuance.
            Assert.Equal(45, loaded.Inspector.Inspectorate.Code);
            Assert.Single(loaded.OperationSpecialDocument);
            Assert.Equal(older.Id, dao.GetByEPGUStatementId("T-1").Id);
            Assert.Null(dao.GetByEPGUStatementId("T-3"));
            // When two issuances refer to one deregistration, the later-dated one is returned.
            Assert.Equal(newer.Id, dao.GetByCarDeregistrationId(deregistration.Id).Id);
            Assert.Null(dao.GetByCarDeregistrationId(-1));

            // After a save with no special documents, the plate series reloads as null, which
            // shows it comes from that link.
            loaded.OperationSpecialDocument.Clear();
            string error;
            dao.Save(loaded, Current.Inspector_Id, true, out error, 77, null, null, null);
            Assert.Null(new TransitIssuanceDAO(new UnitOfWork(false)).GetById(newer.Id).TransitSerie);
        }

        [Fact]
        public void Transit_issuance_delete_touches_the_car_deregistered_the_same_day()
        {
            // This issuance falls three hours after the deregistration on the same day. The other
            // falls two days later.
            var sameDay = Issuance(March.AddDays(5).AddHours(3), 1);
            var later = Issuance(March.AddDays(7), 2);
            var export = new CarExportViewDAO(Uow);
            var stamp = export.GetAll().Single().UpdateTimestamp;

            // Deleting the later issuance leaves the export view's timestamp unchanged. Only
            // deleting the same-day one moves it forward, and both DAO variants remove their rows.
            new TransitIssuanceDAO(new UnitOfWork(false)).DeleteAndCommit(later.Id);
            Assert.Equal(stamp, export.GetAll().Single().UpdateTimestamp);
            new TransitIssuanceWebDAO(new UnitOfWork(false)).DeleteAndCommit(sameDay.Id);

            Assert.True(export.GetAll().Single().UpdateTimestamp > stamp);
            Assert.Empty(new UnitOfWork(false).DbSet<TransitIssuance>());
            Assert.Throws<InvalidOperationException>(() => new TransitIssuanceDAO(Uow).DeleteAndCommit(-1));
        }

        [Fact]
        public void Transit_register_pages_lists_and_formats_the_plate_issued_for_a_PSM()
        {
            var first = Issuance(March.AddDays(5), 1);
            var second = Issuance(March.AddDays(6), 2);
            var dao = new TransitIssuanceWebDAO(new UnitOfWork(false));
            int count;

            // The date argument excludes the issuance dated a day earlier.
            Assert.Equal(new[] { second.Id }, dao.GetWithPaging(Current.Inspectorate_Id, March.AddDays(6), null, 0, 5, "OperationDate", out count).Select(x => x.Id));
            // The fourth and fifth arguments act as row offset and count. Offset 1 with count 1,
            // in descending date order, yields the older issuance, while count still reports all 2
            // rows.
            Assert.Equal(new[] { first.Id }, dao.GetTransitIssuanceWithPaging(null, 1, 1, " ORDER BY OperationDate DESC", out count).Select(x => x.Id));
            Assert.Equal(2, count);
            // Offset 1 with count 5 over two rows leaves exactly one.
            Assert.Single(((IAbstractWebRegisterDAO<TransitIssuanceView>)dao).GetWithPaging(null, null, null, 1, 5, null, null, out count));
            // Exactly one register-log row exists after these queries, and it is named for the
            // transit register.
            Assert.Equal(LogReportConsts.RegisterTransit, new UnitOfWork(false).DbSet<LogSelect>().Single().RegisterName);
            Assert.Equal(2, dao.GetByPersonNumber(77).Count);
            Assert.Equal(new[] { "W-1", "W-1" }, dao.GetByWorkNumber("W-1").Select(x => x.WorkNumber));
            // The plate reads as the number padded to four digits, the series, then the code
            // padded to two. The date of the second issuance selects plate 2.
            Assert.Equal("0002 ТТ 07", dao.GetByPsm("ТС 000123", 77, March.AddDays(6)));
            // With another inspectorate and a date before any issuance, nothing matches and an
            // empty string comes back, not null.
            Assert.Equal("", dao.GetByPsm("ТС 000123", 77, March, Store(new Inspectorate { Code = 12 }).Id));
        }
    }
}
