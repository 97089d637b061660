/*
 * Checks that the single-entity DAOs for leasing parts, removals and pledged cars read back an
 * entity together with its navigation properties. Each test stores rows through Store on Uow and
 * reads them through a fresh UnitOfWork, so the loaded graph comes from the database.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class OperationPartTests : DatabaseTest
    {
        private readonly Inspector inspector;

        public OperationPartTests()
        {
            // An extra inspector in Current's inspectorate, used as the Inspector of the stored
            // operations.
            inspector = Store(new Inspector { Inspectorate = Current.Inspectorate });
        }

        [Fact]
        public void TempRegistrationLeasing_is_stored_and_read_with_its_operation()
        {
            var operation = Store(new TempRegistrationOperation { OperationType_Id = 8, Inspector = inspector, OperationDate = DateTime.Today });
            var dao = new TempRegistrationLeasingDAO(Uow);
            // The new leasing is saved by Uow.SaveChanges and found later by its Id, so Create
            // attaches it to Uow.
            var leasing = dao.Create();
            leasing.TempRegistrationOperation = operation;
            Uow.SaveChanges();

            Assert.Equal(operation.Id, new TempRegistrationLeasingDAO(new UnitOfWork(false)).GetById(leasing.Id).TempRegistrationOperation.Id);
        }

        [Fact]
        public void MortgageRemoval_is_read_with_its_operation_and_inspectorate()
        {
            var pledge = Store(new MortgageOperation { OperationType_Id = 8, Inspector = inspector });
            var removal = Store(new MortgageRemoval { MortgageOperation = pledge, Inspectorate = Current.Inspectorate });

            var loaded = new MortgageRemovalDAO(new UnitOfWork(false)).GetById(removal.Id);

            Assert.Equal(pledge.Id, loaded.MortgageOperation.Id);
            // 45 is the code DatabaseTest gives Current's inspectorate.
            Assert.Equal(45, loaded.Inspectorate.Code);
        }

        [Fact]
        public void MortgagedCar_Load_puts_the_pledged_cars_of_one_pledge_into_the_unit_of_work()
        {
            var pledge = Store(new MortgageOperation { OperationType_Id = 8, Inspector = inspector });
            var other = Store(new MortgageOperation { OperationType_Id = 8, Inspector = inspector });
            var registration = Store(new CarOperation { OperationType_Id = 8, Inspector = inspector, Car = Store(new Car()) });
            // The same registration is pledged in two operations, so Load has to pick rows by
            // pledge id.
            Store(new MortgagedCar { MortgageOperation = pledge, CarOperation = registration });
            Store(new MortgagedCar { MortgageOperation = other, CarOperation = registration });
            var unitOfWork = new UnitOfWork(false);
            // The pledge is tracked before Load runs, and Load's rows then appear in its
            // MortgagedCar collection. Single proves that the other pledge's row stayed out.
            var loaded = unitOfWork.DbSet<MortgageOperation>().Find(pledge.Id);

            new MortgagedCarDAO(unitOfWork).Load(pledge.Id);

            Assert.Equal(registration.Car_Id, loaded.MortgagedCar.Single().CarOperation.Car_Id);
        }
    }
}
