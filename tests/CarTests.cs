/*
 * Checks the car, leasing, OSAGO and document DAOs against a test database, around one stored car
 * whose mark belongs to the current inspectorate. Most reads go through a new UnitOfWork(false),
 * so they read what was saved rather than entities tracked by Uow. Several tests read the
 * UpdateTimestamp exposed by CarExportViewDAO before and after a call to show that the car row was
 * touched. Lookups of id -1 either throw or return null depending on the method, and each test
 * pins which.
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
    public class CarTests : DatabaseTest
    {
        private readonly Mark mark;
        private readonly Car car;

        public CarTests()
        {
            // Mass 4000 is read back through the loaded mark to prove GetById includes it.
            mark = Store(new Mark { Inspectorate_Id = Current.Inspectorate_Id, Mass = 4000 });
            // PSM ТС 123 and SVR СВ 456 are the values the active-id lookups search for.
            car = Store(new Car { Mark = mark, Number = 7, PsmSerie = "ТС", PsmNumber = 123, SvrSerie = "СВ", SvrNumber = 456 });
        }

        [Fact]
        public void GetById_loads_the_car_with_mark_leasing_and_policies()
        {
            var leasing = Store(new Leasing { Car = car, StartDate = DateTime.Today });
            // The car's own Leasing reference is set separately from the leasing's Car, and
            // GetById is expected to return it.
            car.Leasing = leasing;
            Store(new Osago { Car = car });

            // A fresh unit of work makes the mark, leasing and OSAGO come from what GetById loads,
            // not from objects already tracked.
            var loaded = new CarDAO(new UnitOfWork(false)).GetById(car.Id);

            Assert.Equal(4000, loaded.Mark.Mass);
            Assert.Equal(leasing.Id, loaded.Leasing.Id);
            Assert.Single(loaded.Osago);
            Assert.Throws<InvalidOperationException>(() => new CarDAO(Uow).GetById(-1));
        }

        [Fact]
        public void GetAllByInspectorateId_lists_the_cars_whose_mark_belongs_to_the_inspectorate()
        {
            var foreign = Store(new Inspectorate { Code = 12 });
            // A car whose mark belongs to an inspectorate with code 12 must not be listed for the
            // current inspectorate.
            Store(new Car { Mark = Store(new Mark { Inspectorate_Id = foreign.Id }) });
            var dao = new CarDAO(new UnitOfWork(false));

            Assert.Equal(new[] { car.Id }, dao.GetAllByInspectorateId(Current.Inspectorate_Id).Select(x => x.Id));
            Assert.Equal(mark.Id, dao.GetMarkByCarId(car.Id).Id);
            Assert.Null(dao.GetMarkByCarId(-1));
        }

        [Fact]
        public void SetIsGetByGRZ_flips_the_flag_on_each_call()
        {
            var dao = new CarDAO(new UnitOfWork(false));

            // Each call inverts the stored flag and saves it: the first sets it, the second clears
            // it, as reloading through a fresh unit of work shows.
            dao.SetIsGetByGRZ(car.Id);
            Assert.True(new CarDAO(new UnitOfWork(false)).GetById(car.Id).IsGetByGRZ);
            dao.SetIsGetByGRZ(car.Id);

            Assert.False(new CarDAO(new UnitOfWork(false)).GetById(car.Id).IsGetByGRZ);
            // A missing car id makes SetIsGetByGRZ throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => dao.SetIsGetByGRZ(-1));
        }

        [Fact]
        public void Delete_only_marks_the_car_until_the_unit_of_work_is_saved()
        {
            var dao = new CarDAO(Uow);

            // Delete only marks the row on Uow; a separate unit of work still sees the car until
            // SaveChanges.
            dao.Delete(car.Id);
            Assert.Single(new UnitOfWork(false).DbSet<Car>());
            Uow.SaveChanges();

            Assert.Empty(new UnitOfWork(false).DbSet<Car>());
        }

        [Fact]
        public void GetActiveCarIds_find_cars_by_Psm_and_Svr_unless_deregistered()
        {
            var dao = new CarDAO(Uow);
            // Ids come back as long?; SVR number 457 matches nothing.
            Assert.Equal(new long?[] { car.Id }, dao.GetActiveCarIdsByPsm("ТС", 123).ToList());
            Assert.Equal(new long?[] { car.Id }, dao.GetActiveCarIdsBySvr("СВ", 456).ToList());
            Assert.Empty(dao.GetActiveCarIdsBySvr("СВ", 457));

            // Once the car has a deregistration operation, the PSM lookup no longer returns it.
            Store(new CarDeregistrationOperation { OperationType_Id = 14, Car = car, Inspector_Id = Current.Inspector_Id });

            Assert.Empty(dao.GetActiveCarIdsByPsm("ТС", 123));
        }

        [Fact]
        public void FakeUpdateCar_touches_the_car_row_and_wraps_failures()
        {
            var export = new CarExportViewDAO(Uow);
            // The export view holds one row for the single car, and its timestamp is the baseline.
            var stamp = export.GetAll().Single().UpdateTimestamp;

            new CarDAO(Uow).FakeUpdateCar(car.Id);

            Assert.True(export.GetAll().Single().UpdateTimestamp > stamp);
            // A disposed unit of work makes the update fail; Assert.Throws<Exception> requires
            // exactly the base Exception type carrying the fixed message.
            var broken = new UnitOfWork(false);
            broken.Dispose();
            Assert.Equal("Ошибка при обновлении машины (FakeUpdateCar).", Assert.Throws<Exception>(() => new CarDAO(broken).FakeUpdateCar(car.Id)).Message);
        }

        [Fact]
        public void Leasing_contracts_of_a_car_with_removals_and_companies()
        {
            var company = Store(new LeasingCompany { Name = "Лизинг", IsActive = true, Inspectorate = Current.Inspectorate });
            var leasing = Store(new Leasing { Car = car, LeasingCompany = company, StartDate = DateTime.Today });
            // A removal by an inspectorate with code 12 is the current removal while it is the
            // only one.
            var foreign = Store(new LeasingRemoval { Leasing_Id = leasing.Id, Inspectorate_Id = Store(new Inspectorate { Code = 12 }).Id });
            var dao = new LeasingWebDAO(new UnitOfWork(false));

            Assert.Equal(foreign.Id, LeasingDAO.GetCurrentRemoval(dao.Get(car.Id).Single()).Id);
            // Once a removal by the current inspectorate exists, GetCurrentRemoval returns that
            // one instead of the foreign one.
            var own = Store(new LeasingRemoval { Leasing_Id = leasing.Id, Inspectorate_Id = Current.Inspectorate_Id });
            Assert.Equal(own.Id, LeasingDAO.GetCurrentRemoval(new LeasingWebDAO(new UnitOfWork(false)).GetWithCompany(car.Id).Single()).Id);
            // A leasing with no removals has no current removal.
            Assert.Null(LeasingDAO.GetCurrentRemoval(new Leasing()));
            Assert.Equal("Лизинг", dao.GetWithCompany(car.Id).Single().LeasingCompany.Name);
            // Called through the interface, true means some leasing refers to the company; an
            // unknown id gives false.
            Assert.True(((ILeasingDAO)dao).GetByLeasingCompanyId(company.Id));
            Assert.False(dao.GetByLeasingCompanyId(-1));
            Assert.Equal(car.Id, dao.GetByIdWithCar(leasing.Id).Car.Id);
            Assert.Null(dao.GetByIdWithCar(-1));
        }

        [Fact]
        public void Leasing_DeleteAndCommit_touches_the_car_and_removes_the_contract_with_its_scans()
        {
            var leasing = Store(new Leasing { Car = car, StartDate = DateTime.Today });
            // Scans are linked by Object_Id plus an ObjectType of "Leasing", and DeleteAndCommit
            // removes them with the contract.
            Store(new Photocopy { Object_Id = leasing.Id, ObjectType = "Leasing" });
            var stamp = new CarExportViewDAO(Uow).GetAll().Single().UpdateTimestamp;

            // Runs on its own unit of work and commits, so a third unit of work sees the leasing
            // and scans gone and a newer car timestamp.
            new LeasingDAO(new UnitOfWork(false)).DeleteAndCommit(leasing.Id);

            var check = new UnitOfWork(false);
            Assert.Empty(check.DbSet<Leasing>());
            Assert.Empty(check.DbSet<Photocopy>());
            Assert.True(new CarExportViewDAO(check).GetAll().Single().UpdateTimestamp > stamp);
            // Deleting an unknown leasing throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => new LeasingDAO(check).DeleteAndCommit(-1));
        }

        [Fact]
        public void LeasingRemoval_is_found_by_leasing_and_deleted_after_touching_the_car()
        {
            var leasing = Store(new Leasing { Car = car, StartDate = DateTime.Today });
            var removal = Store(new LeasingRemoval { Leasing_Id = leasing.Id, Inspectorate_Id = Current.Inspectorate_Id });
            var dao = new LeasingRemovalDAO(new UnitOfWork(false));
            var stamp = new CarExportViewDAO(Uow).GetAll().Single().UpdateTimestamp;

            Assert.Equal(removal.Id, dao.GetByLeasingId(leasing.Id).Id);
            // Adding a removal by another inspectorate does not change which removal
            // GetByLeasingId returns.
            Store(new LeasingRemoval { Leasing_Id = leasing.Id, Inspectorate_Id = Store(new Inspectorate { Code = 12 }).Id });
            Assert.Equal(removal.Id, dao.GetByLeasingId(leasing.Id).Id);
            dao.DeleteAndCommit(removal.Id);

            Assert.Null(dao.GetByLeasingId(-1));
            Assert.True(new CarExportViewDAO(new UnitOfWork(false)).GetAll().Single().UpdateTimestamp > stamp);
            // Deleting the same removal again throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => dao.DeleteAndCommit(removal.Id));
        }

        [Fact]
        public void Osago_policies_of_a_car_are_listed_filtered_and_deleted_with_their_scans()
        {
            var insurer = Store(new InsuranceCompany { Name = "Ингосстрах", IsActive = true, Inspectorate = Current.Inspectorate });
            var policy = Store(new Osago { Car = car, InsuranceCompany = insurer });
            var other = Store(new Osago { Car = car });
            Store(new Photocopy { Object_Id = policy.Id, ObjectType = "Osago" });
            var dao = new OsagoWebDAO(new UnitOfWork(false));

            Assert.Equal("Ингосстрах", dao.Get(car.Id).Single(x => x.Id == policy.Id).InsuranceCompany.Name);
            // Sorting by Id descending puts the later-stored policy first.
            Assert.Equal(new[] { other.Id, policy.Id }, dao.Get(car.Id, "Id DESC", null, new Dictionary<string, SearchItem>(), null).Select(x => x.Id));
            // Deletes the policy and its scan and commits; the other policy stays, and a second
            // delete throws.
            dao.DeleteAndCommit(policy.Id);

            var check = new UnitOfWork(false);
            Assert.Equal(new[] { other.Id }, check.DbSet<Osago>().Select(x => x.Id));
            Assert.Empty(check.DbSet<Photocopy>());
            Assert.Throws<InvalidOperationException>(() => dao.DeleteAndCommit(policy.Id));
        }

        [Fact]
        public void Documents_of_a_car_and_of_an_operation_are_read_back()
        {
            var ownership = Store(new OwnershipDocument { Car = car });
            var operation = Store(new CarOperation { OperationType_Id = 8, Car = car, Inspector_Id = Current.Inspector_Id });
            var aggregate = Store(new AggregateDocument { CarOperation = operation, AggregateType = new AggregateType { Name = "Двигатель" } });
            var unitOfWork = new UnitOfWork(false);

            // Load fills the unit of work's Local cache with the operation's aggregate documents
            // and their AggregateType.
            new AggregateDocumentDAO(unitOfWork).Load(operation.Id);

            Assert.Equal("Двигатель", unitOfWork.DbSet<AggregateDocument>().Local.Single().AggregateType.Name);
            Assert.Equal(new[] { aggregate.Id }, new AggregateDocumentDAO(new UnitOfWork(false)).Get(operation.Id).Select(x => x.Id));
            // Unknown operation and car ids give empty lists, not null.
            Assert.Empty(new AggregateDocumentDAO(unitOfWork).Get(-1));
            Assert.Equal(new[] { ownership.Id }, new OwnershipDocumentDAO(unitOfWork).Get(car.Id).Select(x => x.Id));
            Assert.Empty(new OwnershipDocumentDAO(unitOfWork).Get(-1));
        }
    }
}
