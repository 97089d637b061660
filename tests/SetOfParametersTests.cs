/*
 * Checks the lookups and saves for named parameter templates against a live database. Templates
 * belong to one of three inspectorates: code 0, code 77, or the current one from the DatabaseTest
 * base. Every DAO gets its own UnitOfWork, so results come from stored rows and not from tracked
 * objects.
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
    public class SetOfParametersTests : DatabaseTest
    {
        private readonly Inspectorate common;
        private readonly Inspectorate other;

        public SetOfParametersTests()
        {
            // The tests expect code 0 to be listed beside the current inspectorate, and code 77 to
            // be skipped by the methods scoped to the current inspectorate.
            common = Store(new Inspectorate { Code = 0 });
            other = Store(new Inspectorate { Code = 77 });
        }

        private SetOfParameters Template(string name, string note, Inspectorate inspectorate, string parameters = "Grz=1")
        {
            return Store(new SetOfParameters { Name = name, Note = note, Parameters = parameters, Inspectorate = inspectorate });
        }

        [Fact]
        public void GetByNameAndNote_finds_the_template_with_its_inspectorate_and_throws_when_none()
        {
            Template("Поиск", "по ГРЗ", other);
            var dao = new SetOfParametersWebDAO(new UnitOfWork(false));

            // The lookup ignores inspectorate and loads the related Inspectorate, so its Code can
            // be read. With no match, GetByNameAndNote throws while GetFirst returns null.
            Assert.Equal(77, dao.GetByNameAndNote("Поиск", "по ГРЗ").Inspectorate.Code);
            Assert.Throws<InvalidOperationException>(() => dao.GetByNameAndNote("Поиск", "по VIN"));
            Assert.Equal(77, dao.GetFirst("Поиск", "по ГРЗ").Inspectorate.Code);
            Assert.Null(dao.GetFirst("Поиск", "по VIN"));
        }

        [Fact]
        public void GetCurrentInspectorateAnd0_lists_the_current_and_the_common_templates()
        {
            Template("Свой", "", Current.Inspectorate);
            Template("Общий", "", common);
            Template("Чужой", "", other);

            // Rows come back untyped, hence the Cast, and sorting by name stops the assertion from
            // depending on query order.
            var names = new SetOfParametersDAO(new UnitOfWork(false)).GetCurrentInspectorateAnd0()
                .Cast<SetOfParameters>().Select(x => x.Name).OrderBy(x => x);

            Assert.Equal(new[] { "Общий", "Свой" }, names);
        }

        [Fact]
        public void CheckExists_looks_only_at_the_current_inspectorate()
        {
            Template("Поиск", "по ГРЗ", other);
            var dao = new SetOfParametersDAO(new UnitOfWork(false));
            // This dao is built before the second template is stored and still finds it
            // afterwards, so CheckExists queries at call time.
            Assert.False(dao.CheckExists("Поиск", "по ГРЗ"));

            Template("Поиск", "по ГРЗ", Current.Inspectorate);

            Assert.True(dao.CheckExists("Поиск", "по ГРЗ"));
        }

        [Fact]
        public void SaveConfiguration_stores_a_copy_linked_to_the_existing_inspectorate()
        {
            var dao = new SetOfParametersDAO(new UnitOfWork(false));

            // The Inspectorate here is a bare stub holding only an Id. The count of three below
            // shows it was linked to the stored row and not inserted as a new one.
            dao.SaveConfiguration(new SetOfParameters { Name = "Поиск", Note = "по ГРЗ", Parameters = "Grz=1", Inspectorate = new Inspectorate { Id = other.Id } });

            var saved = new SetOfParametersDAO(new UnitOfWork(false)).GetByNameAndNote("Поиск", "по ГРЗ");
            Assert.Equal("Grz=1", saved.Parameters);
            Assert.Equal(other.Id, saved.Inspectorate.Id);
            Assert.Equal(3, Uow.DbSet<Inspectorate>().Count());
        }

        [Fact]
        public void ReSaveConfiguration_replaces_the_template_of_its_inspectorate_and_throws_when_none()
        {
            Template("Поиск", "по ГРЗ", other);
            Template("Поиск", "по ГРЗ", Current.Inspectorate);
            var dao = new SetOfParametersDAO(new UnitOfWork(false));

            // Two rows share this name and note. Only the current inspectorate's row changes and
            // the count stays two, so the row is replaced in place.
            dao.ReSaveConfiguration(new SetOfParameters { Name = "Поиск", Note = "по ГРЗ", Parameters = "Grz=2", Inspectorate = Current.Inspectorate });

            var templates = new SetOfParametersDAO(new UnitOfWork(false)).GetAll();
            Assert.Equal(2, templates.Count);
            var saved = templates.Single(x => x.Inspectorate.Id == Current.Inspectorate_Id);
            Assert.Equal("Grz=2", saved.Parameters);
            Assert.NotEqual("Grz=2", templates.Single(x => x.Inspectorate.Id == other.Id).Parameters);
            // No template has this note, so there is nothing to replace and the call throws.
            Assert.Throws<InvalidOperationException>(() => dao.ReSaveConfiguration(new SetOfParameters { Name = "Поиск", Note = "по VIN", Inspectorate = other }));
        }
    }
}
