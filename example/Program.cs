using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Platform.Core.Data;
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
    unitOfWork.SaveChanges();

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
    unitOfWork.SaveChanges();
    var taxRates = new CarTaxRateDAO(unitOfWork);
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
}

using (var unitOfWork = new UnitOfWork(false))
{
    IAggregateTypeDAO aggregateTypes = new AggregateTypeDAO(unitOfWork);
    aggregateTypes.Load();
    Console.WriteLine("Aggregate types: " + string.Join(", ", aggregateTypes.GetAll().Select(x => x.Name)));

    var ownershipTypes = new OwnershipDocumentTypeDAO(unitOfWork);
    ownershipTypes.Load();
    Console.WriteLine("Ownership document types: " + string.Join(", ", ownershipTypes.GetAll().Select(x => x.Order + " " + x.Name)));

    var carType = new CarTypeViewDAO(unitOfWork).GetAll().Single();
    Console.WriteLine("Tax bands of car type " + carType.Id + ": "
        + string.Join(", ", new CarTaxRateDAO(unitOfWork).GetByCarType(carType.Id).Select(x => x.Number + ") from " + x.Low)));

    var templates = new SetOfParametersDAO(unitOfWork);
    var template = templates.GetByNameAndNote("Тракторы", "по марке");
    Console.WriteLine("Template '" + template.Name + "': " + template.Parameters + ", inspectorate " + template.Inspectorate.Code
        + ", duplicate: " + templates.CheckExists("Тракторы", "по марке"));
}
