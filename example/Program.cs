/*
 * Seeds a new database and reads it back, in two units of work. The first adds an inspectorate and
 * an inspector, stores dictionary rows, tax bands and a parameter template through the DAOs, then
 * saves one car registration with a machine passport. The second reloads the same data through the
 * DAOs and prints it. Before the DAOs are created, the inspectorate and the inspector id are put
 * on the static Current. Each save comes before any line that reads a database-assigned Id.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using SqlServerStandIn;

// The host's part: the SQL Server stand-in, a database file built from src/Database, and the signed-in inspectorate.
DbConfiguration.SetConfiguration(new SqlServerStandInConfiguration());
var file = Path.Combine(Path.GetTempPath(), "daldenia-example.db");
UnitOfWork.ConnectionString = SqlServerDatabase.Create(file);
Console.WriteLine("Database: " + file);

using (var unitOfWork = new UnitOfWork(false))
{
    Current.Inspectorate = unitOfWork.DbSet<Inspectorate>().Add(new Inspectorate { Code = 45 });
    var inspector = unitOfWork.DbSet<Inspector>().Add(new Inspector { Inspectorate = Current.Inspectorate });
    // Saving first means inspector.Id holds the stored key when it is copied into
    // Current.Inspector_Id.
    unitOfWork.SaveChanges();
    Current.Inspector_Id = inspector.Id;

    // Dictionary rows, stored through the DAOs.
    var aggregateTypes = new AggregateTypeDAO(unitOfWork);
    foreach (var name in new[] { "Двигатель", "Коробка передач", "Основной ведущий мост" })
        aggregateTypes.Create().Name = name;
    var ownershipTypes = new OwnershipDocumentTypeDAO(unitOfWork);
    var contract = ownershipTypes.Create();
    contract.Order = 2;
    contract.Name = "Договор купли-продажи";
    var invoice = ownershipTypes.Create();
    invoice.Order = 1;
    invoice.Name = "Счёт-справка";
    var carType = new CarTypeDAO(unitOfWork).Create();
    // The car type must be stored before the tax bands, which refer to it only through carType.Id.
    unitOfWork.SaveChanges();
    var taxRates = new CarTaxRateDAO(unitOfWork);
    // Creates three bands for the one car type, given with lower bounds 150, 0 and 100, which are
    // not in ascending order.
    foreach (var low in new[] { 150m, 0m, 100m })
    {
        var rate = taxRates.Create();
        rate.CarType_Id = carType.Id;
        rate.Low = low;
    }
    unitOfWork.SaveChanges();
    new SetOfParametersDAO(unitOfWork).SaveConfiguration(new SetOfParameters
    {
        Name = "Тракторы", Note = "по марке", Parameters = "Mark=МТЗ", Inspectorate = Current.Inspectorate
    });

    // The registration of one car, with its machine passport.
    var mark = unitOfWork.DbSet<Mark>().Add(new Mark { CarName = new CarName { MarkGroup_Id = MarkGroupConsts.Tractor }, MoverType_Id = MoverTypeConsts.Wheeled, Mass = 3500 });
    var passport = unitOfWork.DbSet<SpecialDocument>().Add(new SpecialDocument { SpecialDocumentBlock = new SpecialDocumentBlock { Serie = "ТС" }, Number = 123456 });
    // Saves the mark and the passport so that mark.Id is known for Car.Mark_Id.
    unitOfWork.SaveChanges();
    var registration = new CarOperation
    {
        OperationType_Id = 8, OperationDate = DateTime.Today, Car = new Car { Mark_Id = mark.Id, VIN = "X9F12345678901234" },
        WorkNumber = "808123", EngineModelName = "Д-243", EnginePowerKW = 60.3m
    };
    // PsmSerie and PsmNumber are not set on the operation here, but the second unit of work prints
    // them from the saved operation.
    registration.OperationSpecialDocument.Add(new OperationSpecialDocument { SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.Psm, SpecialDocument = passport });
    string error;
    // The DAO reports problems through the out parameter error, and a null error is printed as "no
    // errors".
    new CarOperationDAO(unitOfWork).SaveRegistrationOperation(registration, false, out error, 0, null, null, null);
    Console.WriteLine("Registration saved: " + (error ?? "no errors"));
}

// A separate unit of work reads back what the first one stored.
using (var unitOfWork = new UnitOfWork(false))
{
    IAggregateTypeDAO aggregateTypes = new AggregateTypeDAO(unitOfWork);
    // Load is called before GetAll, here and for the ownership types below; the aggregate DAO is
    // used through IAggregateTypeDAO.
    aggregateTypes.Load();
    Console.WriteLine("Aggregate types: " + string.Join(", ", aggregateTypes.GetAll().Select(x => x.Name)));

    var ownershipTypes = new OwnershipDocumentTypeDAO(unitOfWork);
    ownershipTypes.Load();
    Console.WriteLine("Ownership document types: " + string.Join(", ", ownershipTypes.GetAll().Select(x => x.Order + " " + x.Name)));

    // Single throws unless the view holds exactly one car type, and the first unit of work created
    // only one.
    var carType = new CarTypeViewDAO(unitOfWork).GetAll().Single();
    Console.WriteLine("Tax bands of car type " + carType.Id + ": "
        + string.Join(", ", new CarTaxRateDAO(unitOfWork).GetByCarType(carType.Id).Select(x => x.Number + ") from " + x.Low)));

    var templates = new SetOfParametersDAO(unitOfWork);
    var template = templates.GetByNameAndNote("Тракторы", "по марке");
    var operations = new CarOperationDAO(unitOfWork);
    // Single throws unless the table holds exactly one operation; GetById then reloads that one
    // through the DAO.
    var operation = operations.GetById(unitOfWork.DbSet<CarOperation>().Single().Id);
    // OperationDate.Value would throw on a null date; the registration was saved with
    // DateTime.Today.
    Console.WriteLine("Car " + operation.Car.Number + " (VIN " + operation.Car.VIN + ", work number " + operation.WorkNumber + "), registered on "
        + operation.OperationDate.Value.ToShortDateString() + ", machine passport " + operation.PsmSerie + " " + operation.PsmNumber
        + ", category " + operations.GetCategory(operation));

    // CheckExists is asked about the same name and note that GetByNameAndNote has just found.
    Console.WriteLine("Template '" + template.Name + "': " + template.Parameters + ", inspectorate " + template.Inspectorate.Code
        + ", duplicate: " + templates.CheckExists("Тракторы", "по марке"));
}
