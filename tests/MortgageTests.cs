/*
 * Checks pledge storage and the pledge registers against a real database. Registered saves a batch
 * of car registrations for the owner with person number 77. Pledge builds a pledge of the given
 * registrations with two certificates, saves it through MortgageOperationDAO.Save and asserts that
 * no error came back. Reads then go through DAOs on fresh UnitOfWork instances, so they see what
 * was committed rather than the entities still tracked by Uow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class MortgageTests : DatabaseTest
    {
        /// <summary>
        /// Every registration and pledge is dated here, so a March-to-March period picks them all
        /// up.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10, 9, 0, 0);
        private readonly Person owner;
        private readonly MortgageCompany bank;

        public MortgageTests()
        {
            owner = Store(new Person { Number = 77 });
            bank = Store(new MortgageCompany { Name = "Банк", IsActive = true, Inspectorate_Id = Current.Inspectorate_Id });
        }

        /// <summary>
        /// Car numbers and plate numbers run from 1 to count. VIN comes from vin for each index, or
        /// stays null when vin is not given. All rows go in with one SaveChanges.
        /// </summary>
        private List<CarOperation> Registered(int count, Func<int, string> vin = null)
        {
            var registrations = Enumerable.Range(1, count).Select(i => new CarOperation { OperationType_Id = 8, OperationDate = March, Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id,
                Car = new Car { Number = i, VIN = vin?.Invoke(i) }, GrzNumber = i, GrzSerie = "АВ", GrzCode = "50" }).ToList();
            Uow.DbSet<CarOperation>().AddRange(registrations);
            Uow.SaveChanges();
            return registrations;
        }

        /// <summary>
        /// The caller sets the purpose. The document gets its own block, which carries the serie.
        /// </summary>
        private static OperationSpecialDocument Certificate(string serie, int number)
        {
            return new OperationSpecialDocument { SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.Svr, SpecialDocument = new SpecialDocument { Number = number, SpecialDocumentBlock = new SpecialDocumentBlock { Serie = serie } } };
        }

        private MortgageOperation Pledge(IEnumerable<CarOperation> cars, string statement = null)
        {
            var pledge = new MortgageOperation { OperationType_Id = 70, OperationDate = March, Mortgagee = bank, EPGUStatement_Id = statement };
            var mortgagee = Certificate("ЗД", 1);
            // The mortgagee purpose is set by Id and the depositor purpose by an entity found
            // through Uow. The load test reads both back, as MortgageeSerie and DepositorSerie.
            mortgagee.OperationSpecialDocumentPurpose_Id = OperationSpecialDocumentPurposeConsts.Mortgagee;
            var depositor = Certificate("ЗЛ", 2);
            depositor.OperationSpecialDocumentPurpose = Uow.DbSet<OperationSpecialDocumentPurpose>().Find(OperationSpecialDocumentPurposeConsts.Person);
            pledge.OperationSpecialDocument.Add(mortgagee);
            pledge.OperationSpecialDocument.Add(depositor);
            foreach (var car in cars)
                pledge.MortgagedCar.Add(new MortgagedCar { CarOperation = car });
            string error;
            // Besides the pledge, this save leaves one paid action and one charge reference, as
            // the load and delete tests count.
            new MortgageOperationDAO(Uow).Save(pledge, Current.Inspector_Id, false, out error, 77, 9, 5, null);
            Assert.Null(error);
            return pledge;
        }

        [Fact]
        public void Pledge_is_saved_with_its_certificates_and_loaded_by_id_statement_or_certificate()
        {
            var pledge = Pledge(Registered(2), "E-1");
            var dao = new MortgageOperationDAO(new UnitOfWork(false));

            var loaded = dao.GetById(pledge.Id);
            // The serie and number of each certificate surface as flat properties, matched by
            // purpose.
            Assert.Equal(new object[] { "ЗД", 1, "ЗЛ", 2, "Банк" }, new object[] { loaded.MortgageeSerie, loaded.MortgageeNumber, loaded.DepositorSerie, loaded.DepositorNumber, loaded.Mortgagee.Name });
            Assert.Equal(2, loaded.MortgagedCar.Count(x => x.CarOperation != null));
            Assert.Equal(2, loaded.OperationSpecialDocument.Count);
            Assert.Single(loaded.PaidAction);
            // A missing id throws rather than returning null.
            Assert.Throws<InvalidOperationException>(() => dao.GetById(-1));
            Assert.Equal(pledge.Id, dao.GetByEPGUStatementId("E-1").Id);
            Assert.Null(dao.GetByEPGUStatementId("E-2"));
            // Either certificate finds the pledge. A wrong number or another inspectorate finds
            // nothing.
            Assert.Equal(pledge.Id, dao.GetBySerieAndNumber("ЗД", 1, Current.Inspectorate_Id).Id);
            Assert.Equal(pledge.Id, dao.GetBySerieAndNumber("ЗЛ", 2, Current.Inspectorate_Id).Id);
            Assert.Null(dao.GetBySerieAndNumber("ЗД", 2, Current.Inspectorate_Id));
            Assert.Null(dao.GetBySerieAndNumber("ЗД", 1, -1));

            // Dropping the mortgagee certificate and saving with true leaves MortgageeSerie null
            // on a fresh read.
            loaded.OperationSpecialDocument.Remove(loaded.OperationSpecialDocument.First(x => x.SpecialDocument.Number == 1));
            string error;
            dao.Save(loaded, Current.Inspector_Id, true, out error, 77, null, null, null);
            Assert.Null(new MortgageOperationDAO(new UnitOfWork(false)).GetById(pledge.Id).MortgageeSerie);
        }

        [Fact]
        public void Current_inspectorates_removal_wins_then_any_then_none()
        {
            // GetCurrentRemoval returns null when there are no removals. When none belongs to
            // Current's inspectorate, it returns whatever removal exists. Once Current's own
            // removal is present, that one is returned, even when it was added after another.
            var pledge = new MortgageOperation();
            Assert.Null(MortgageOperationDAO.GetCurrentRemoval(pledge));
            var elsewhere = new MortgageRemoval { Inspectorate_Id = -1 };
            pledge.MortgageRemoval.Add(elsewhere);
            Assert.Same(elsewhere, MortgageOperationDAO.GetCurrentRemoval(pledge));
            var own = new MortgageRemoval { Inspectorate_Id = Current.Inspectorate_Id };
            pledge.MortgageRemoval.Add(own);
            Assert.Same(own, MortgageOperationDAO.GetCurrentRemoval(pledge));
        }

        [Fact]
        public void Pledge_is_deleted_with_its_charge_reference_directly_or_from_the_register()
        {
            // Two pledges each take one of the two cars. The second also gets a removal, so
            // deletion has to clear removals too.
            var cars = Registered(2);
            var first = Pledge(cars.Take(1));
            var second = Pledge(cars.Skip(1));
            Store(new MortgageRemoval { MortgageOperation = second, Inspectorate_Id = Current.Inspectorate_Id });
            // There is one charge reference for each saved pledge.
            Assert.Equal(2, new UnitOfWork(false).DbSet<GISGMPChargeReference>().Count());

            // The pledge is loaded in one unit of work and deleted through a DAO on another.
            new MortgageOperationDAO(new UnitOfWork(false)).DeleteAndCommit(new MortgageOperationDAO(new UnitOfWork(false)).GetById(first.Id));
            // The register DAO deletes by id alone.
            new MortgageOperationViewWebDAO(new UnitOfWork(false)).DeleteAndCommit(second.Id);

            var check = new UnitOfWork(false);
            Assert.Empty(check.DbSet<MortgageOperation>());
            Assert.Empty(check.DbSet<MortgagedCar>());
            Assert.Empty(check.DbSet<MortgageRemoval>());
            Assert.Empty(check.DbSet<GISGMPChargeReference>());
            // Deleting the pledges leaves the pledged registrations in place.
            Assert.Equal(2, check.DbSet<CarOperation>().Count());
        }

        [Fact]
        public void Pledge_register_is_paged_by_inspectorate_and_period()
        {
            // Three pledges of one car each; only the third has a removal.
            var cars = Registered(3);
            var pledges = cars.Select(x => Pledge(new[] { x })).ToList();
            Store(new MortgageRemoval { MortgageOperation = pledges[2], Inspectorate_Id = Current.Inspectorate_Id });
            var dao = new MortgageOperationViewWebDAO(new UnitOfWork(false));
            int count;
            ITotalCounter total;

            // Here the paging arguments are a start offset and a size. Offset 1 over the three
            // pledges ordered by Id skips the first and returns the other two, while count stays
            // at 3 for the whole filter.
            var page = dao.GetWithPaging(Current.Inspectorate_Id, March, March, 1, 5, "Id", out count);
            Assert.Equal(3, count);
            Assert.Equal(new[] { pledges[1].Id, pledges[2].Id }, page.Select(x => x.Id));
            // The row for the third pledge shows the owner number, the mortgagee name, one car and
            // its removal.
            Assert.Equal(new object[] { 77L, "Банк", 1, true }, new object[] { page[1].PersonNumber, page[1].Mortgagee, page[1].CarCount, page[1].IsRemoved });
            // Inspectorate -1 matches nothing.
            Assert.Empty(dao.GetWithPaging(-1, null, null, 0, 5, "Id", out count));
            // Offset 2 with no filters leaves only the last of the three.
            Assert.Single(((IAbstractWebRegisterDAO<MortgageOperationView>)dao).GetWithPaging(null, null, null, 2, 5, "Id", "", out total));
            Assert.Equal(3, dao.Get(null, March, March).Count);
            // Every register read here wrote a select log row under the mortgage register name.
            Assert.Equal(LogReportConsts.RegisterMortgage, new UnitOfWork(false).DbSet<LogSelect>().Select(x => x.RegisterName).Distinct().Single());
        }

        [Fact]
        public void Owners_cars_in_a_pledge_and_cars_that_can_still_be_added_are_paged()
        {
            // VINs run from VIN1 to VIN45. The stealing record marks VIN45, which is the last car.
            var cars = Registered(45, i => "VIN" + i);
            Store(new Stealing { VIN = "VIN45" });
            var pledge = Pledge(cars.Take(2));
            var dao = new MortgageOperationWebDAO(new UnitOfWork(false));
            int count;

            // Here paging is by page number: page 2 of size 1 among the two pledged cars is
            // cars[1].
            Assert.Equal(new[] { cars[1].Car_Id }, dao.GetMortgagedCarView(pledge, 77, 2, 1, "Car_Id", "Car_Id", null, null, out count).Select(x => x.Car_Id));
            Assert.Equal(2, count);
            var listCar = new List<CarView> { null, new CarView { Car_Id = cars[0].Car_Id } };
            // listCar holds a null entry and cars[0]. Of the 45 cars, cars[0] is already listed
            // and cars[44] is stolen, which leaves 43. Page 3 of size 20 skips 40 of them, so
            // cars[41] to cars[43] remain.
            var page = dao.GetCarsForAddMortgage(listCar, 77, 3, 20, "Car_Id", "Car_Id", null, null, out count);
            Assert.Equal(43, count);
            Assert.Equal(cars.Skip(41).Take(3).Select(x => x.Car_Id), page.Select(x => x.Car_Id));
            // No cars belong to person number 78.
            Assert.Empty(dao.GetCarsForAddMortgage(listCar, 78, 1, 20, "Car_Id", "Car_Id", null, null, out count));
        }

        [Fact]
        public void Cars_for_a_portal_checkup_include_other_inspectorate_checkups_not_yet_chosen()
        {
            var cars = Registered(2);
            // The second car gets a deregistration one day after its registration.
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = cars[1].Car, OperationDate = March.AddDays(1), Inspector_Id = Current.Inspector_Id });
            // Two checkup temporary registrations carry plates 0011 and 0012 but no car.
            var temps = new[] { "0011 ХХ 50", "0012 ХХ 50" }.Select(grz => Store(new TempRegistrationOperation { OperationType_Id = 71, OperationDate = March, IsCheckup = true, StartDate = March,
                GRZNumber = grz, Note = "ТО", Inspector_Id = Current.Inspector_Id, Person_Id = owner.Id })).ToList();
            // The 0011 plate counts as already chosen.
            var listCar = new List<CarView> { new CarView { IssuedGrz = "0011 ХХ 50" } };
            var dao = new MortgageOperationWebDAO(new UnitOfWork(false));
            int count;

            // With true, the list holds cars[0] and the 0012 checkup. Neither cars[1] nor the 0011
            // plate appears.
            var list = dao.GetCarsForAddEPGUCheckup(listCar, 77, true, null, 1, 10, "Id", "Id", null, null, out count);
            Assert.Equal(new long?[] { cars[0].Car_Id, null }, list.Select(x => x.Car_Id));
            // A checkup row keeps its own Id and plate, and a suffix is added to its note.
            Assert.Equal(new object[] { temps[1].Id, "0012 ХХ 50", "ТО (ИЗ РАЗДЕЛА ТО ДР. ИНСП.)" }, new object[] { list[1].Id, list[1].IssuedGrz, list[1].Note });
            // With false and 2, the list holds only cars[1].
            Assert.Equal(new long?[] { cars[1].Car_Id }, dao.GetCarsForAddEPGUCheckup(listCar, 77, false, 2, 1, 10, "Id", "Id", null, null, out count).Select(x => x.Car_Id));
        }
    }
}
