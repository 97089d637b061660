/*
 * Checks the registration dictionary DAOs against a test database. Rows are written with Store,
 * then read back through DAOs that are usually built on a new UnitOfWork(false), so reads do not
 * go through the unit of work that wrote them. Two caches need an explicit Load: AggregateType and
 * OwnershipDocumentType throw ArgumentNullException before it, and after it they keep serving the
 * list taken at load time. AggregateDocumentType fills its cache on first read instead. The other
 * tests pin ordering by name or by lower bound, GetMaxId's null on an empty table, and the Create,
 * Delete and DeleteAndCommit members the DAOs inherit.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration.Interface;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class DictionaryTests : DatabaseTest
    {
        [Fact]
        public void AggregateType_lookups_read_the_list_loaded_before()
        {
            Store(new AggregateType { Name = "Двигатель" });
            IAggregateTypeDAO dao = new AggregateTypeDAO(new UnitOfWork(false));
            // Before Load the cached list is unset, so GetAll throws ArgumentNullException instead
            // of returning an empty list.
            Assert.Throws<ArgumentNullException>(() => dao.GetAll());

            dao.Load();
            // This row is stored after Load on purpose: the next assertion proves the cached list
            // does not pick it up.
            Store(new AggregateType { Name = "Рама" });

            Assert.Equal(new[] { "Двигатель" }, dao.GetAll().Select(x => x.Name));
            Assert.NotNull(((AggregateTypeDAO)dao).GetByName("Двигатель"));
            // GetByName compares names case-sensitively, so the lower-case spelling finds nothing.
            Assert.Null(((AggregateTypeDAO)dao).GetByName("двигатель"));
        }

        [Fact]
        public void AggregateDocumentType_loads_its_cache_sorted_by_name_on_first_read()
        {
            Store(new AggregateDocumentType { Name = "Справка" });
            Store(new AggregateDocumentType { Name = "акт" });
            var dao = new AggregateDocumentTypeDAO(new UnitOfWork(false));

            // Nothing calls Load here; the first GetAll fills the cache. The list is sorted by
            // name, so the row stored second comes first.
            Assert.Equal(new[] { "акт", "Справка" }, dao.GetAll().Select(x => x.Name));
            Assert.Equal("акт", dao.GetByName("акт").Name);
            // A name that is not in the cache returns null rather than throwing.
            Assert.Null(dao.GetByName("Договор"));
        }

        [Fact]
        public void CarChangeReason_and_DeregistrationReason_lists_are_sorted_by_name()
        {
            Store(new CarChangeReason { Name = "Замена двигателя" });
            Store(new CarChangeReason { Name = "Восстановление" });
            Store(new DeregistrationReason { Name = "Утилизация" });
            Store(new DeregistrationReason { Name = "Продажа" });

            // Both lists were stored in reverse alphabetical order, so equality here proves each
            // DAO sorts by Name and does not keep insertion order.
            Assert.Equal(new[] { "Восстановление", "Замена двигателя" }, new CarChangeReasonDAO(new UnitOfWork(false)).GetAll().Select(x => x.Name));
            Assert.Equal(new[] { "Продажа", "Утилизация" }, new DeregistrationReasonDAO(new UnitOfWork(false)).GetAll().Select(x => x.Name));
        }

        [Fact]
        public void CarConstraintType_GetMaxId_returns_the_highest_id_and_null_on_an_empty_table()
        {
            ICarConstraintTypeDAO dao = new CarConstraintTypeDAO(Uow);
            // On an empty table GetMaxId returns null, not zero.
            Assert.Null(dao.GetMaxId());

            Store(new CarConstraintType());
            var last = Store(new CarConstraintType());

            // The row stored last carries the highest id, so GetMaxId must equal its Id.
            Assert.Equal(last.Id, dao.GetMaxId());
        }

        [Fact]
        public void CarTaxRate_bands_of_a_car_type_are_numbered_by_their_lower_bound()
        {
            var carType = Store(new CarType());
            var other = Store(new CarType());
            // The bands are stored out of order, and one of them belongs to another car type, so
            // the result must both filter by CarType_Id and sort by Low.
            Store(new CarTaxRate { CarType_Id = carType.Id, Low = 250 });
            Store(new CarTaxRate { CarType_Id = carType.Id, Low = 0 });
            Store(new CarTaxRate { CarType_Id = other.Id, Low = 50 });
            Store(new CarTaxRate { CarType_Id = carType.Id, Low = 100 });

            var rates = new CarTaxRateDAO(new UnitOfWork(false)).GetByCarType(carType.Id);

            Assert.Equal(new[] { 0m, 100m, 250m }, rates.Select(x => x.Low));
            // Number is handed out in Low order starting at 1: lower bounds 0, 100 and 250 become
            // 1, 2 and 3, whatever order the rows were stored in.
            Assert.Equal(new[] { 1, 2, 3 }, rates.Select(x => x.Number));
            // An id that matches no car type gives an empty list, not null.
            Assert.Empty(new CarTaxRateDAO(Uow).GetByCarType(-1));
        }

        [Fact]
        public void CarType_is_created_read_and_deleted_through_the_inherited_members()
        {
            var dao = new CarTypeDAO(Uow);
            var first = dao.Create();
            var second = dao.Create();
            // Create only adds the rows to Uow. This SaveChanges is what makes them visible to the
            // separate reader below.
            Uow.SaveChanges();

            var reader = new CarTypeDAO(new UnitOfWork(false));
            Assert.Equal(second.Id, reader.GetById(second.Id).Id);
            Assert.Equal(2, reader.GetAll().Count);

            // Delete alone does not commit, so a new unit of work still sees both rows.
            dao.Delete(first.Id);
            Assert.Equal(2, new CarTypeDAO(new UnitOfWork(false)).GetAll().Count);
            // DeleteAndCommit saves Uow, which also flushes the earlier pending deletion of the
            // first row, so both rows are gone afterwards.
            dao.DeleteAndCommit(second.Id);

            Assert.Empty(new CarTypeDAO(new UnitOfWork(false)).GetAll());
        }

        [Fact]
        public void CarTypeView_reads_the_car_types_from_the_view()
        {
            var first = Store(new CarType());
            var second = Store(new CarType());
            var dao = new CarTypeViewDAO(Uow);

            Assert.Equal(new[] { first.Id, second.Id }, dao.GetAll().Select(x => x.Id));
            Assert.Equal(second.Id, dao.GetById(second.Id).Id);
            // On this view DAO a missing id throws InvalidOperationException, whereas
            // CheckupResultDAO.GetById below returns null for a missing row.
            Assert.Throws<InvalidOperationException>(() => dao.GetById(second.Id + 1));
        }

        [Fact]
        public void CheckupResult_is_stored_and_deleted_through_the_inherited_members()
        {
            var dao = new CheckupResultDAO(Uow);
            var result = dao.Create();
            Uow.SaveChanges();

            dao.DeleteAndCommit(result.Id);

            // Reading through a new unit of work shows that the deletion was committed.
            Assert.Null(new CheckupResultDAO(new UnitOfWork(false)).GetById(result.Id));
        }

        [Fact]
        public void CheckupResultForNote_lists_the_notes_of_one_result()
        {
            var result = Store(new CheckupResult());
            var other = Store(new CheckupResult());
            var note = Store(new CheckupResultForNote { CheckupResult_Id = result.Id });
            Store(new CheckupResultForNote { CheckupResult_Id = other.Id });
            var dao = new CheckupResultForNoteDAO(new UnitOfWork(false));

            Assert.Equal(new[] { note.Id }, dao.GetByCheckupResultId(result.Id).Select(x => x.Id));
            // A result that has no notes yields an empty list.
            Assert.Empty(dao.GetByCheckupResultId(Store(new CheckupResult()).Id));
        }

        [Fact]
        public void EngineType_list_holds_every_type()
        {
            var first = Store(new EngineType());
            var second = Store(new EngineType());
            IEngineTypeDAO dao = new EngineTypeDAO(new UnitOfWork(false));

            // The ids are sorted before comparing, so the test does not depend on the order GetAll
            // returns.
            Assert.Equal(new[] { first.Id, second.Id }, dao.GetAll().Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void EquipmentType_is_stored_and_read_through_the_web_DAO()
        {
            var dao = new EquipmentTypeWebDAO(Uow);
            var created = dao.Create();
            Uow.SaveChanges();

            Assert.NotNull(new EquipmentTypeWebDAO(new UnitOfWork(false)).GetById(created.Id));
        }

        [Fact]
        public void OwnershipDocumentType_cache_is_sorted_by_order_then_name_and_needs_Load()
        {
            Store(new OwnershipDocumentType { Order = 2, Name = "Договор" });
            Store(new OwnershipDocumentType { Order = 1, Name = "Справка" });
            Store(new OwnershipDocumentType { Order = 1, Name = "Акт" });
            var dao = new OwnershipDocumentTypeDAO(new UnitOfWork(false));
            // The cache is unset until Load, so even GetByName throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => dao.GetByName("Акт"));

            dao.Load();

            // Order sorts first and Name breaks ties: the two Order 1 rows come out
            // alphabetically, ahead of the Order 2 row that was stored first.
            Assert.Equal(new[] { "Акт", "Справка", "Договор" }, dao.GetAll().Select(x => x.Name));
            Assert.Equal(2, dao.GetByName("Договор").Order);
            Assert.Null(dao.GetByName("Паспорт"));
        }
    }
}
