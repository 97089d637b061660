/*
 * Integration tests for the car checkup data-access layer. They cover checkups of registered cars,
 * temporary registrations with their own checkups, and the journal, portal and other-inspectorate
 * views over both. The constructor seeds one owner, one car and one registration operation. The
 * Checkup and TempRegistration helpers then save fixtures through the production DAO Save methods
 * and assert that no error comes back. Each test reads its results through DAOs built on a
 * separate UnitOfWork(false), so the assertions see what reached the database rather than entities
 * still cached in Uow.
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
    /// <summary>
    /// Store, Uow and Current come from the DatabaseTest base. Every saved operation is attributed
    /// to Current.Inspector_Id, so counts and lists per inspector or inspectorate depend only on
    /// what each test adds.
    /// </summary>
    public class CheckupTests : DatabaseTest
    {
        /// <summary>
        /// Fixed anchor time for every operation date. Date-window assertions add whole days to it,
        /// so a checkup dated March.AddDays(1) falls exactly at 9:00 one day later.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10, 9, 0, 0);
        private readonly Person owner;
        private readonly Car car;
        private readonly CarOperation registration;

        /// <summary>
        /// Seeds the owner with person number 77 and the car, plus a registration with work number
        /// W-1. The registration carries a plate document with serie АВ, number 77 and code 50.
        /// Later tests find it by the compact plate 0077АВ50 or by W-1, and they pass 77 to Save so
        /// that saved operations resolve to this owner.
        /// </summary>
        public CheckupTests()
        {
            owner = Store(new Person { Number = 77 });
            car = Store(new Car());
            registration = Store(new CarOperation { OperationType_Id = 8, Car = car, OperationDate = March, Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id, WorkNumber = "W-1" });
            // The plate document is added to the collection after Store has returned, so it only
            // reaches the database through the SaveChanges that follows.
            registration.OperationSpecialDocument.Add(Document(PlatformSpecialDocumentTypeConsts.Grz, "АВ", 77, "50"));
            Uow.SaveChanges();
        }

        /// <summary>
        /// Builds a special-document link with the nested document, block and internal subtype in
        /// one graph, so that saving the operation saves the whole chain. The serie lives on the
        /// block, the number on the document, and the optional code on the subtype.
        /// </summary>
        private static OperationSpecialDocument Document(long type, string serie, int number, string code = null)
        {
            return new OperationSpecialDocument { SpecialDocumentType_Id = type, SpecialDocument = new SpecialDocument { Number = number,
                SpecialDocumentBlock = new SpecialDocumentBlock { Serie = serie, InternalSubtype = new InternalSubtype { Code = code } } } };
        }

        /// <summary>
        /// Saves one checkup of the seeded registration through CheckupRegisteredCarOperationDAO.
        /// When withCertificate is true it attaches a certificate with serie ТО and number 5. The
        /// statement id is optional and is what the portal lookups search by. Save reports problems
        /// through the out error string instead of throwing, so the assertion makes any validation
        /// failure fail the test at the call site.
        /// </summary>
        private CheckupRegisteredCarOperation Checkup(DateTime date, string act, string statement = null, bool withCertificate = true)
        {
            var checkup = new CheckupRegisteredCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, OperationDate = date, CarOperation_Id = registration.Id,
                NumberOfAct = act, CheckupResultNote = "Исправен", EPGUStatement_Id = statement };
            if (withCertificate)
                checkup.OperationSpecialDocument.Add(Document(PlatformSpecialDocumentTypeConsts.Checkup, "ТО", 5));
            string error;
            new CheckupRegisteredCarOperationDAO(Uow).Save(checkup, Current.Inspector_Id, false, out error, 77, 9, null, null);
            Assert.Null(error);
            return checkup;
        }

        /// <summary>
        /// Saves a temporary registration with plate 0011 ХХ 50, work number T-1 and the tractor
        /// mark group, together with the requested number of checkups. Checkup i is dated March
        /// plus i days, has act number 30 + i and a ТВ certificate numbered 7 + i. For checkups = 2
        /// that gives acts 30 and 31 and certificates 7 and 8, the values later tests search for.
        /// The tests treat isCheckup = true registrations as the other-inspectorate kind.
        /// </summary>
        private TempRegistrationOperation TempRegistration(bool isCheckup, int checkups, string statement = null)
        {
            var temp = new TempRegistrationOperation { OperationType_Id = 71, OperationDate = March, IsCheckup = isCheckup, StartDate = March, GRZNumber = "0011 ХХ 50",
                WorkNumber = "T-1", MarkGroup_Id = MarkGroupConsts.Tractor, EPGUStatement_Id = statement };
            // The checkups are added to the registration's collection before Save, so one Save
            // call persists the registration and all its checkups together.
            for (var i = 0; i < checkups; i++)
            {
                var checkup = new CheckupTempRegistrationCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, OperationDate = March.AddDays(i), Inspector_Id = Current.Inspector_Id, NumberOfAct = (30 + i).ToString(), CheckupResultNote = "Note" + i };
                checkup.OperationSpecialDocument.Add(Document(PlatformSpecialDocumentTypeConsts.Checkup, "ТВ", 7 + i));
                temp.CheckupTempRegistrationOperation.Add(checkup);
            }
            string error;
            new TempRegistrationOperationDAO(Uow).Save(temp, Current.Inspector_Id, false, out error, 77, null, null, null);
            Assert.Null(error);
            return temp;
        }

        [Fact]
        public void Registered_car_checkup_is_saved_loaded_listed_and_deleted()
        {
            // The second checkup is saved without a certificate, so its serie stays null. It is
            // also one day later than the first, which makes it the car's last checkup.
            var first = Checkup(March.AddDays(1), "12", "E-1");
            var second = Checkup(March.AddDays(2), "x1", withCertificate: false);
            var dao = new CheckupRegisteredCarOperationDAO(new UnitOfWork(false));

            // Loading through the separate unit of work shows that serie, number and result note
            // were written. It also shows that Save created exactly one paid action for the
            // checkup.
            var loaded = dao.GetById(first.Id);
            Assert.Equal(new object[] { "ТО", 5, "Исправен" }, new object[] { loaded.CheckupSerie, loaded.CheckupNumber, dao.GetCheckupResultNote(first.Id) });
            Assert.Single(loaded.PaidAction);
            Assert.Null(second.CheckupSerie);
            Assert.Equal(first.Id, dao.GetByEPGUStatementId("E-1").Id);
            // The registered-car DAO returns null for an unknown statement, while the
            // temporary-registration DAO throws for one.
            Assert.Null(dao.GetByEPGUStatementId("E-2"));
            Assert.Equal(2, dao.Get(car.Id).Count);
            Assert.Equal(second.Id, dao.GetLastCheckupByCar_Id(car.Id).Id);
            Assert.Null(dao.GetLastCheckupByCar_Id(-1));
            // The list overload of Save fills CheckupNumber from the attached certificate
            // document, so 6 is read back right after the call. The car now has three checkups.
            var batch = new List<CheckupRegisteredCarOperation> { new CheckupRegisteredCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, CarOperation_Id = registration.Id } };
            batch[0].OperationSpecialDocument.Add(Document(PlatformSpecialDocumentTypeConsts.Checkup, "ТО", 6));
            string error;
            dao.Save(batch, Current.Inspector_Id, false, out error, 77, null);
            Assert.Equal(6, batch[0].CheckupNumber);
            // The export timestamp is captured before the delete so the test can prove that
            // deleting a checkup touches the car's export row.
            var stamp = new CarExportViewDAO(Uow).GetAll().Single().UpdateTimestamp;

            dao.DeleteAndCommit(first.Id);

            // Three checkups minus the deleted one leaves two. A second delete of the same id
            // throws InvalidOperationException instead of passing silently.
            Assert.Equal(2, new CheckupRegisteredCarOperationDAO(new UnitOfWork(false)).Get(car.Id).Count);
            Assert.True(new CarExportViewDAO(Uow).GetAll().Single().UpdateTimestamp > stamp);
            Assert.Throws<InvalidOperationException>(() => dao.DeleteAndCommit(first.Id));
        }

        [Fact]
        public void MaxNumberAct_takes_the_highest_numeric_act_over_both_checkup_tables()
        {
            var dao = new CheckupRegisteredCarOperationDAO(Uow);
            // With no checkups at all the maximum act number is 0, not null.
            Assert.Equal(0, dao.MaxNumberAct(Current.Inspector_Id));

            // Only acts that are plain integers count. "9a" is skipped, and "1.5e3" is not read as
            // 1500. The temporary-registration checkup's act 30 beats the registered 12, so the
            // maximum is 30 until act 40 is added.
            Checkup(March, "12");
            Checkup(March, "9a");
            Checkup(March, "1.5e3");
            TempRegistration(true, 1);

            Assert.Equal(30, dao.MaxNumberAct(Current.Inspector_Id));
            Checkup(March, "40");
            Assert.Equal(40, dao.MaxNumberAct(Current.Inspector_Id));
        }

        [Fact]
        public void Portal_statements_are_matched_by_plate_or_work_number_and_give_the_owner_numbers()
        {
            // One registered checkup with statement E-1 and one temporary registration with
            // statement E-2 and no checkups. Each lookup needs a matching plate or work number and
            // a matching statement.
            var checkup = Checkup(March.AddDays(1), "1", "E-1");
            var temp = TempRegistration(false, 0, "E-2");
            var checkups = new CheckupRegisteredCarOperationDAO(Uow);
            var temps = new TempRegistrationOperationDAO(Uow);

            // The compact plate 0077АВ50 and the work number W-1 both find the checkup. The spaced
            // plate paired with the wrong statement E-2 finds nothing, and so does the temporary
            // plate paired with E-1.
            Assert.Equal(checkup.Id, checkups.GetByPguIdAndGrz("0077АВ50", null, null, "E-1"));
            Assert.Equal(checkup.Id, checkups.GetByPguIdAndGrz(null, null, "W-1", "E-1"));
            Assert.Null(checkups.GetByPguIdAndGrz("0077 АВ 50", null, null, "E-2"));
            Assert.Equal(temp.Id, temps.GetByPguIdAndGrz(null, "0011ХХ50", null, "E-2"));
            Assert.Null(temps.GetByPguIdAndGrz("0011 ХХ 50", null, null, "E-1"));
            // Both statements yield owner number 77. For the temporary registration that number
            // comes from the 77 passed to Save. An unknown statement gives an empty sequence
            // rather than null.
            Assert.Equal(new[] { 77L }, checkups.GetPersonNumbersByPguId("E-1"));
            Assert.Equal(new[] { 77L }, checkups.GetPersonNumbersByPguId("E-2"));
            Assert.Empty(checkups.GetPersonNumbersByPguId("E-3"));
        }

        [Fact]
        public void Temp_registration_is_saved_with_its_checkup_and_loaded_every_way()
        {
            var temp = TempRegistration(true, 1, "E-5");
            var dao = new TempRegistrationOperationDAO(new UnitOfWork(false));

            // The reload shows that the nested checkup was saved with its certificate serie ТВ and
            // number 7, the values TempRegistration gives the first checkup.
            var loaded = dao.GetById(temp.Id);
            Assert.Equal(new object[] { "ТВ", 7 }, new object[] { loaded.CheckupTempRegistrationOperation.Single().CheckupSerie, loaded.CheckupTempRegistrationOperation.Single().CheckupNumber });
            Assert.Equal(temp.Id, dao.GetByIdForPrint(temp.Id).Id);
            Assert.Equal(temp.Id, dao.GetByIdForReregistration(temp.Id).Id);
            Assert.Equal(temp.Id, dao.GetByEPGUStatementId("E-5").Id);
            Assert.Throws<InvalidOperationException>(() => dao.GetByEPGUStatementId("E-6"));
            // The registration is found by the owner's id because Save resolved person number 77
            // to the seeded owner. The raw query confirms that the owner id was cached on the row.
            Assert.Equal(new[] { temp.Id }, dao.TempRegistrationOperationsByPersonId(owner.Id).Select(x => x.Id));
            Assert.Equal(MarkGroupConsts.Tractor, dao.GetMarkGroupIdOnOperationId(temp.Id));
            Assert.Equal(owner.Id, Uow.ExecuteQuery<long>("SELECT Person_Id_Cache FROM OperationSet_TempRegistrationOperation WHERE Id = {0}", temp.Id).Single());
        }

        [Fact]
        public void Temp_registration_delete_is_refused_while_it_has_checkups()
        {
            // Four registrations cover the delete rules. One own kind with a checkup, one other
            // kind with a single checkup, one other kind with two checkups, and one plain with no
            // checkups.
            var withCheckup = TempRegistration(false, 1);
            var other = TempRegistration(true, 1);
            var twice = TempRegistration(true, 2);
            var plain = TempRegistration(false, 0);
            var dao = new TempRegistrationOperationDAO(new UnitOfWork(false));
            const string refused = "Запрещено удалять операцию временной регистрации, содержащую тех.осмотры.";

            // Deleting an own-kind registration that has a checkup is refused with this exact
            // message. The other-inspectorate delete is refused when two checkups exist. With a
            // single checkup it goes ahead and removes that checkup too.
            Assert.Equal(refused, Assert.Throws<ApplicationException>(() => new TempRegistrationViewDAO(new UnitOfWork(false)).DeleteAndCommit(withCheckup.Id)).Message);
            Assert.Equal(refused, Assert.Throws<ApplicationException>(() => dao.DeleteAndCommitForOtherInsp(twice.Id)).Message);
            dao.DeleteAndCommitForOtherInsp(other.Id);
            dao.DeleteAndCommit(plain.Id);

            // Only the two refused registrations remain. Their checkups add up to 1 + 2 = 3, which
            // shows the deleted other-kind registration took its checkup with it.
            Assert.Equal(new[] { withCheckup.Id, twice.Id }, new UnitOfWork(false).DbSet<TempRegistrationOperation>().Select(x => x.Id).OrderBy(x => x));
            Assert.Equal(3, new UnitOfWork(false).DbSet<CheckupTempRegistrationCarOperation>().Count());
        }

        [Fact]
        public void Temp_registration_checkups_are_listed_loaded_and_read()
        {
            var temp = TempRegistration(true, 2);
            var checkups = temp.CheckupTempRegistrationOperation.OrderBy(x => x.OperationDate).ToList();
            var unitOfWork = new UnitOfWork(false);
            var dao = new CheckupTempRegistrationCarOperationWebDAO(unitOfWork);
            // An act-type document is attached to the later checkup so that GetLastCheckupForCar
            // can be checked for both its certificate and its act.
            Store(new OperationSpecialDocument { Operation = checkups[1], SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.ActCheckup });

            Assert.Equal(checkups[0].Id, dao.GetById(checkups[0].Id).Id);
            Assert.Equal(2, dao.Get(temp.Id).Count);
            Assert.Equal(checkups[1].Id, dao.GetLast(temp.Id).Id);
            Assert.Null(dao.GetLast(-1));
            // Filtering on act number 31 selects the second checkup, since the helper numbered the
            // acts 30 and 31.
            Assert.Equal(new[] { checkups[1].Id }, dao.GetByTempRegistrationOperationId(temp.Id, "OperationDate DESC", "",
                new Dictionary<string, SearchItem> { { "NumberOfAct", new SearchItem { Value = "31" } } }, null).Select(x => x.Id));
            var last = dao.GetLastCheckupForCar(temp.Id);
            Assert.Equal(checkups[1].Id, last.Id);
            // The last checkup's certificate is number 8, the 7 + i of the second checkup. LastAct
            // is the act-type document stored above.
            Assert.Equal(8, last.LastCertificate.SpecialDocument.Number);
            Assert.Equal(PlatformSpecialDocumentTypeConsts.ActCheckup, last.LastAct.SpecialDocumentType_Id);
            Assert.Null(dao.GetLastCheckupForCar(-1));
            Assert.NotNull(dao.GetCheckupNumberOfAct(temp.Id));
            Assert.Null(dao.GetCheckupResultNote(-1));
            // The check on Local shows that Load attaches exactly one entity to the unit of work
            // and that loading for an unknown registration attaches nothing.
            var fresh = new UnitOfWork(false);
            new CheckupTempRegistrationCarOperationDAO(fresh).Load(checkups[0].Id);
            new CheckupTempRegistrationCarOperationDAO(fresh).LoadForTempRegistration(-1);
            Assert.Single(fresh.DbSet<CheckupTempRegistrationCarOperation>().Local);
        }

        [Fact]
        public void Temp_registration_register_by_period_owner_and_checkup()
        {
            // The own-kind registration is deregistered three days after March. The other-kind one
            // has no checkups and is never deregistered.
            var temp = TempRegistration(false, 1);
            var otherInspectorate = TempRegistration(true, 0);
            temp.DeregistrationDate = March.AddDays(3);
            Uow.SaveChanges();
            var dao = new TempRegistrationViewWebDAO(new UnitOfWork(false));
            int count;
            ITotalCounter total;
            var ids = new List<long>();

            // The per-inspectorate reads return only the own-kind registration. The overload with
            // an int count returns both rows. A new inspectorate with code 0 still returns it,
            // with a total of 1.
            Assert.Equal(new[] { temp.Id }, dao.Get(Current.Inspectorate, March, March).Select(x => x.Id));
            Assert.Equal(2, dao.GetWithPaging(Current.Inspectorate_Id, March, March, 0, 5, "Id", out count).Count);
            Assert.Equal(new[] { temp.Id }, dao.GetWithPaging(Current.Inspectorate_Id, March, March, 0, 5, "Id", null, out total).Select(x => x.Id));
            Assert.Equal(new[] { temp.Id }, dao.GetWithPaging(Store(new Inspectorate { Code = 0 }).Id, March, March, 0, 5, "Id", null, out total).Select(x => x.Id));
            Assert.Equal(1, total.Count);
            // The deregistered registration is found by owner number only when the flag is true
            // and the date is after its deregistration.
            Assert.Equal(new[] { temp.Id }, dao.GetByPersonNumber(77, true, March.AddDays(4)).Select(x => x.Id));
            Assert.Empty(dao.GetByPersonNumber(77, false, March.AddDays(4)));
            Assert.Equal(new[] { temp.Id }, dao.GetByPersonNumber(77).Select(x => x.Id));
            // The ids passed in come back marked IsChecked, and the ref list is filled with the
            // ids of the returned rows.
            Assert.True(dao.GetByPersonNumber(77, false, March, 0, 5, "Id", null, new List<long> { temp.Id }, ref ids, out total).Single().IsChecked);
            Assert.Equal(new[] { temp.Id }, ids);
            Assert.Equal(temp.Id, dao.GetByCheckupTempRegistrationId(temp.CheckupTempRegistrationOperation.Single().Id).Id);
            Assert.Null(dao.GetByCheckupTempRegistrationId(null));
            // Reading the register writes a select-log entry named for the temporary registration
            // register.
            Assert.Equal(LogReportConsts.RegisterTempRegistration, new UnitOfWork(false).DbSet<LogSelect>().First().RegisterName);
        }

        [Fact]
        public void Checkup_journal_is_read_by_inspectorate_kind_and_selection_and_lists_an_owners_certificates()
        {
            // Four checkups of different kinds. Two are registered, one with a certificate and one
            // without. The other two belong to an own-kind and an other-kind temporary
            // registration.
            var first = Checkup(March.AddDays(1), "12");
            var second = Checkup(March.AddDays(2), "13", withCertificate: false);
            var own = TempRegistration(false, 1).CheckupTempRegistrationOperation.Single();
            var other = TempRegistration(true, 1).CheckupTempRegistrationOperation.Single();
            var dao = new CheckupOperationRegisterViewWebDAO(new UnitOfWork(false));
            var elsewhere = Store(new Inspectorate { Code = 46 });
            int count;

            // With the flag false the current inspectorate's journal lists three checkups and
            // leaves out the registered one without a certificate. With the flag true all four
            // appear, and a code-0 inspectorate is not restricted. The code-46 inspectorate has
            // none.
            Assert.Equal(new[] { other.Id, own.Id, first.Id }, dao.Get(Current.Inspectorate, null, null, false).Select(x => x.Id).OrderByDescending(x => x));
            Assert.Equal(4, dao.Get(new Inspectorate { Id = elsewhere.Id, Code = 0 }, null, null, true).Count);
            Assert.Empty(dao.Get(elsewhere, null, null, true));
            // The filter argument is a raw condition appended to the query. Combined with the date
            // window it leaves only act 12.
            Assert.Equal(new[] { first.Id }, dao.GetWithPaging(null, March, March.AddDays(1), 0, 5, "OperationDate", " AND NumberOfAct = '12'", null, out count).Select(x => x.Id));
            // Page 1 of size 2 holds two rows while count still reports the total of 4.
            Assert.Equal(2, dao.GetWithPaging(Current.Inspectorate_Id, null, null, 1, 2, "OperationDate", null, true, out count).Count);
            Assert.Equal(4, count);
            // Ids passed in come back with IsSelected set, so only the second checkup is selected.
            // Adding the act-12 condition reduces count from 2 to 1.
            var rows = dao.GetWithPaging(Current.Inspectorate, null, null, true, true, out count, null, "OperationDate", null, null, 0, 5, new List<long> { second.Id });
            Assert.Equal(new[] { false, true }, rows.Select(x => x.IsSelected));
            Assert.Equal(2, count);
            dao.GetWithPaging(Current.Inspectorate, null, null, true, true, out count, " AND NumberOfAct = '12'", "OperationDate", null, null, 0, 5, new List<long> { second.Id });
            Assert.Equal(1, count);
            // The interface-typed call reaches the explicit implementation of the generic register
            // contract, which applies the same selection marking.
            Assert.Equal(new[] { second.Id }, ((IAbstractWebRegisterDAO<CheckupOperationView>)dao).GetWithPaging(null, null, null, 0, 5, null, null, out count, new List<long> { second.Id }).Where(x => x.IsSelected).Select(x => x.Id));
            dao.GetWithPaging(null, null, null, false, null, out count, " AND NumberOfAct = '12'", "Id", null, null, 0, 5, null);
            Assert.Equal(1, count);
            Assert.Equal(LogReportConsts.RegisterCheckup, new UnitOfWork(false).DbSet<LogSelect>().First().RegisterName);

            // Owner 77's certificate list leaves out the registered checkup saved without a
            // certificate. An unknown owner number gives an empty list.
            Assert.Equal(new[] { own.Id, other.Id, first.Id }, dao.GetAllSpecialDocumentByPersonNumber(null, 77, null, null).Select(x => x.Id));
            Assert.Empty(dao.GetAllSpecialDocumentByPersonNumber(null, 78, null, null));
        }

        [Fact]
        public void Journal_deletes_a_checkup_according_to_its_kind()
        {
            // The extra other-kind registration's checkup is later deleted through a hand-built
            // view that has only its id and the other-inspectorate flag.
            var registered = Checkup(March, "1");
            var own = TempRegistration(false, 1);
            var other = TempRegistration(true, 1);
            var orphan = TempRegistration(true, 1).CheckupTempRegistrationOperation.Single();
            var views = new CheckupOperationViewDAO(Uow).GetAll().ToDictionary(x => x.Id);
            var dao = new CheckupOperationRegisterViewDAO(new UnitOfWork(false));

            // Each view's kind picks the delete path: a registered checkup, an own-kind temporary
            // checkup, or an other-inspectorate checkup.
            dao.DeleteAndCommitByType(views[registered.Id]);
            dao.DeleteAndCommitByType(views[own.CheckupTempRegistrationOperation.Single().Id]);
            dao.DeleteAndCommitByType(views[other.CheckupTempRegistrationOperation.Single().Id]);
            Assert.Throws<InvalidOperationException>(() => dao.DeleteAndCommitByType(new CheckupOperationView { Id = orphan.Id, IsCheckupForOtherInsp = true }));

            // Afterwards no checkups of either kind remain. The other-kind registration was
            // removed with its checkup, while the own-kind one and the one behind the hand-built
            // view survive.
            var check = new UnitOfWork(false);
            Assert.Empty(check.DbSet<CheckupRegisteredCarOperation>());
            Assert.Empty(check.DbSet<CheckupTempRegistrationCarOperation>());
            Assert.Equal(new[] { own.Id, orphan.TempRegistrationOperation_Id }, check.DbSet<TempRegistrationOperation>().Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void Car_checkups_are_found_by_car_plate_or_work_number_and_the_last_one_brings_its_documents()
        {
            // The two registered checkups fall seven days apart. A part-time-worker certificate
            // type is attached to the later one so that GetLastCheckup can report it as the last
            // act.
            var early = Checkup(March.AddDays(-5), "1");
            var late = Checkup(March.AddDays(2), "2");
            Store(new OperationSpecialDocument { Operation = late, SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.CertificatePartTimeWorker });
            var byPlate = TempRegistration(true, 2).CheckupTempRegistrationOperation.OrderBy(x => x.OperationDate).ToList();
            // The plate is cleared and the work number changed before the next checkup is saved,
            // so that checkup can only be found through work number T-2 and owner 77.
            var unplated = TempRegistration(false, 0);
            unplated.GRZNumber = null;
            unplated.WorkNumber = "T-2";
            var byWorkNumber = new CheckupTempRegistrationCarOperation { OperationType_Id = PlatformOperationTypeConsts.CheckupOperation, OperationDate = March, TempRegistrationOperation = unplated };
            string error;
            new CheckupTempRegistrationCarOperationDAO(Uow).Save(byWorkNumber, Current.Inspector_Id, false, out error, 77, null, null, null);
            var dao = new CheckupOperationViewWebDAO(new UnitOfWork(false));

            // A lower date bound of March drops the early checkup, and no bounds returns both by
            // date. In the plate window from March to March + 1, the checkup dated exactly March +
            // 1 is not returned.
            Assert.Equal(new[] { late.Id }, dao.GetByCarIdOrGRZ(car.Id, null, null, null, March, null).Select(x => x.Id));
            Assert.Equal(new[] { early.Id, late.Id }, dao.GetByCarIdOrGRZ(car.Id, null, null, null, null, null).Select(x => x.Id));
            Assert.Equal(new[] { byPlate[0].Id }, dao.GetByCarIdOrGRZ(-1, "0011 ХХ 50", null, null, March, March.AddDays(1)).Select(x => x.Id));
            Assert.Equal(new[] { byWorkNumber.Id }, dao.GetByCarIdOrGRZ(-1, null, "T-2", 77, null, null).Select(x => x.Id));
            // The CheckupNumberOfAct search on 31 picks the second plate checkup.
            Assert.Equal(new[] { byPlate[1].Id }, dao.GetByCarIdOrGRZ(-1, "0011 ХХ 50", null, null, March, null, "OperationDate", "OperationDate",
                new Dictionary<string, SearchItem> { { "CheckupNumberOfAct", new SearchItem { Value = "31" } } }, null).Select(x => x.Id));

            // The last checkup up to March + 3 is the later one, with certificate number 5 and the
            // attached act. Nothing qualifies before March - 6, and a null date also gives null.
            var last = dao.GetLastCheckup(car.Id, null, null, null, March.AddDays(3));
            Assert.Equal(late.Id, last.Id);
            Assert.Equal(5, last.LastCertificate.SpecialDocument.Number);
            Assert.Equal(PlatformSpecialDocumentTypeConsts.CertificatePartTimeWorker, last.LastAct.SpecialDocumentType_Id);
            Assert.Null(dao.GetLastCheckup(car.Id, null, null, null, March.AddDays(-6)));
            Assert.Null(dao.GetLastCheckup(car.Id, null, null, null, null));
        }

        [Fact]
        public void Portal_checkup_request_gets_the_latest_documents_and_a_delete_drops_the_charge_reference()
        {
            // The car gets a plate so that the raw portal request row can be inserted with the
            // same plate. The query reads back the id of that new request.
            car.Grz = "0077 АВ 50";
            Uow.SaveChanges();
            Checkup(March, "1", "E-1");
            var latest = Checkup(March.AddDays(1), "2", "E-1");
            Store(new GISGMPChargeReference { Operation_Id = latest.Id, Charge_Id = 5 });
            Uow.ExecuteCommand("INSERT INTO EPGUCheckupCarSet (Grz) VALUES ({0})", car.Grz);
            var request = Uow.ExecuteQuery<long>("SELECT MAX(Id) FROM EPGUCheckupCarSet").Single();
            var dao = new CheckupOperationViewDAO(new UnitOfWork(false));

            // Of the two checkups on statement E-1, the later one supplies the documents. An
            // unknown statement returns an object whose OperationDate is null, not a null object.
            var documents = dao.GetEPGUCheckupDocument("E-1", request);
            Assert.Equal(new object[] { "ТО", 5, March.AddDays(1) }, new object[] { documents.SpecialDocumentSerie, documents.SpecialDocumentNumber, documents.OperationDate });
            Assert.Null(dao.GetEPGUCheckupDocument("E-2", request).OperationDate);

            // Deleting through the view also removes the charge reference attached to the checkup.
            // The earlier checkup stays.
            dao.DeleteAndCommitByType(dao.GetById(latest.Id));
            dao.DeleteAndCommitByType(new CheckupOperationView { Id = TempRegistration(false, 1).CheckupTempRegistrationOperation.Single().Id, IsTempRegistration = true });
            var check = new UnitOfWork(false);
            Assert.Empty(check.DbSet<GISGMPChargeReference>());
            Assert.Single(check.DbSet<CheckupRegisteredCarOperation>());
            Assert.Empty(check.DbSet<CheckupTempRegistrationCarOperation>());
        }

        [Fact]
        public void Other_inspectorate_checkups_are_listed_found_and_guarded_on_delete()
        {
            // Two other-kind registrations, one with two checkups and one empty and deregistered,
            // plus an own-kind registration. Only the other-kind ones appear in this register.
            var other = TempRegistration(true, 2);
            var plain = TempRegistration(false, 1);
            var empty = TempRegistration(true, 0);
            empty.DeregistrationDate = March;
            Uow.SaveChanges();
            var dao = new CheckupOtherInspectorateViewWebDAO(new UnitOfWork(false));
            var ids = new List<long>();
            ITotalCounter total;
            int count;

            Assert.Equal(new[] { other.Id, empty.Id }, dao.Get(null, null, null).Select(x => x.Id));
            // Page 1 of size 5 still yields one row while count reports the total of 2. The Id
            // search narrows the list to the empty registration.
            Assert.Single(dao.GetWithPaging(Current.Inspectorate_Id, null, null, 1, 5, "Id", null, null, out count));
            Assert.Equal(2, count);
            Assert.Equal(new[] { empty.Id }, dao.GetWithPaging(Current.Inspectorate_Id, null, null, 0, 5, "Id", new Dictionary<string, SearchItem> { { "Id", new SearchItem { Value = empty.Id.ToString() } } }, null, out count).Select(x => x.Id));
            Assert.Equal(1, count);
            // Without the flag, owner 77 finds the active registration. With it, the owner finds
            // the one deregistered before the given date. With no arguments, both are returned.
            Assert.Equal(new[] { other.Id }, dao.GetByPersonNumber(77, false, March.AddDays(1)).Select(x => x.Id));
            Assert.Equal(new[] { empty.Id }, dao.GetByPersonNumber(77, true, March.AddDays(1)).Select(x => x.Id));
            Assert.Equal(2, dao.GetByPersonNumber(77).Count);
            Assert.True(dao.GetOtherInspectorateCheckups(77, false, March, 0, 5, "Id", null, new List<long> { other.Id }, ref ids, out total).Single().IsChecked);
            Assert.Empty(dao.GetOtherInspectorateCheckups(78, false, March, 0, 5, "Id", null, null, ref ids, out total));
            // A filter naming an unknown column makes the query fail, and the test expects exactly
            // the base Exception type.
            Assert.Throws<Exception>(() => dao.GetOtherInspectorateCheckups(77, false, March, 0, 5, "Id", " AND Nothing = 1", null, ref ids, out total));

            // Lookup by plate or work number returns the registration's newest checkup, the one
            // with the highest id.
            var newest = other.CheckupTempRegistrationOperation.Max(x => x.Id);
            Assert.Equal(newest, dao.GetCheckupOperationViewByGrz("0011 ХХ 50", null).Id);
            Assert.Equal(newest, dao.GetCheckupOperationViewByGrz(null, "T-1").Id);
            Assert.Equal(plain.CheckupTempRegistrationOperation.Single().Id, dao.GetCheckupOperationViewByTempRegistrationId(plain.Id).Id);
            Assert.Null(dao.GetCheckupOperationViewByTempRegistrationId(-1));

            // A registration with checkups is refused, and the empty one is deleted. This leaves
            // the two-checkup registration and the own-kind one.
            Assert.Throws<ApplicationException>(() => dao.DeleteAndCommit(other.Id));
            dao.DeleteAndCommit(empty.Id);
            Assert.Equal(2, new UnitOfWork(false).DbSet<TempRegistrationOperation>().Count());
        }
    }
}
