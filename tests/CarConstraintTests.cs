/*
 * Checks, on the test database, the DAOs for a car's constraints, for the links that give one
 * constraint several constraint types, and for constraint removals. The constructor stores the
 * shared rows: one car, an inspector of the current inspectorate, a second inspectorate and two
 * constraint types. Constraint and Link add each test's rows on top of these through Store. Reads
 * then go through a new UnitOfWork(false) apart from Uow, and most asserts compare the ids of what
 * that unit of work returns.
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
    public class CarConstraintTests : DatabaseTest
    {
        /// <summary>
        /// Default date of every constraint and removal date of removed links; one test stores a
        /// constraint a minute later to show that only an exact date matches.
        /// </summary>
        private static readonly DateTime Imposed = new DateTime(2026, 2, 3, 11, 0, 0);
        private readonly Car car;
        private readonly Inspector inspector;
        /// <summary>
        /// Second inspectorate, code 12, set against the current one, whose code the asserts expect
        /// to be 45.
        /// </summary>
        private readonly Inspectorate other;
        private readonly CarConstraintType arrest;
        private readonly CarConstraintType ban;

        public CarConstraintTests()
        {
            car = Store(new Car());
            inspector = Store(new Inspector { Inspectorate = Current.Inspectorate });
            other = Store(new Inspectorate { Code = 12 });
            arrest = Store(new CarConstraintType());
            ban = Store(new CarConstraintType());
        }

        /// <summary>
        /// Stores a constraint of car, or of the car passed as of, dated Imposed unless date is
        /// given. Tests pass a null type for a constraint whose types are attached through Link
        /// instead.
        /// </summary>
        private CarConstraint Constraint(CarConstraintType type, string reason, DateTime? date = null, Car of = null)
        {
            return Store(new CarConstraint { Car = of ?? car, CarConstraintType = type, ConstraintReason = reason, ConstraintDate = date ?? Imposed, Inspector = inspector, Inspectorate = Current.Inspectorate });
        }

        /// <summary>
        /// Links by the constraint's Id rather than by reference; a removed link gets Imposed as
        /// its removal date, a kept one a null date.
        /// </summary>
        private CarConstraintCarConstraintType Link(CarConstraint constraint, CarConstraintType type, bool removed = false, string reason = null)
        {
            return Store(new CarConstraintCarConstraintType { CarConstraint_Id = constraint.Id, CarConstraintType = type, Inspector = inspector, IsRemoved = removed, RemovalDate = removed ? Imposed : (DateTime?)null, RemovalReason = reason });
        }

        [Fact]
        public void Get_lists_a_cars_constraints_with_their_graph_stamped_with_the_inspectorate()
        {
            var single = Constraint(arrest, "Суд");
            var several = Constraint(null, "ФССП");
            Link(several, arrest);
            Link(several, ban);
            Constraint(ban, "Суд", of: Store(new Car()));
            var dao = new CarConstraintDAO(new UnitOfWork(false));

            var list = dao.Get(car.Id);

            Assert.Equal(new[] { single.Id, several.Id }, list.Select(x => x.Id).OrderBy(x => x));
            Assert.All(list, x => Assert.Equal(Current.Inspectorate_Id, x.CurrentInspectorate_Id));
            // Passing other.Id stamps that inspectorate on every item instead of the current one,
            // while the constraint of the second car never appears.
            Assert.All(dao.Get(car.Id, other.Id), x => Assert.Equal(other.Id, x.CurrentInspectorate_Id));
            // Counting links whose CarConstraintType is set checks that the types came back with
            // the graph, not only the link rows.
            Assert.Equal(2, list.Single(x => x.Id == several.Id).CarConstraintCarConstraintType.Count(x => x.CarConstraintType != null));
            Assert.Equal(45, list.Single(x => x.Id == single.Id).Inspectorate.Code);
            Assert.Equal(new[] { single.Id, several.Id }, dao.GetByCarId(car.Id).Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void Web_Get_filters_and_sorts_a_cars_constraints_in_memory()
        {
            var court = Constraint(arrest, "Суд");
            var bailiffs = Constraint(ban, "ФССП");
            Constraint(ban, "Таможня");
            var dao = new CarConstraintWebDAO(new UnitOfWork(false));

            // The Like value is a lower-case "с" and still matches "Суд" and "ФССП", whose С is
            // upper-case, but not "Таможня". Sorted by reason descending, "ФССП" comes before
            // "Суд", so bailiffs precedes court.
            var list = dao.Get(car.Id, "ConstraintReason DESC", "",
                new Dictionary<string, SearchItem> { { "ConstraintReason", new SearchItem { Value = "с" } } },
                new Dictionary<string, string> { { "ConstraintReason", SearchItem.Like } });

            Assert.Equal(new[] { bailiffs.Id, court.Id }, list.Select(x => x.Id));
            Assert.All(list, x => Assert.Equal(Current.Inspectorate_Id, x.CurrentInspectorate_Id));
        }

        [Fact]
        public void GetById_loads_one_constraint_and_throws_for_an_unknown_id()
        {
            var constraint = Constraint(arrest, "Суд");
            // A removal of the other inspectorate is still loaded with the constraint; an unknown
            // id throws InvalidOperationException rather than giving null.
            Store(new CarConstraintRemoval { CarConstraint = constraint, Inspectorate_Id = other.Id });
            var dao = new CarConstraintDAO(new UnitOfWork(false));

            var loaded = dao.GetById(constraint.Id);

            Assert.Equal(arrest.Id, loaded.CarConstraintType.Id);
            Assert.Single(loaded.CarConstraintRemoval);
            Assert.Throws<InvalidOperationException>(() => dao.GetById(-1));
        }

        [Fact]
        public void GetCurrentRemoval_prefers_the_current_inspectorates_removal()
        {
            var constraint = Constraint(arrest, "Суд");
            var foreign = Store(new CarConstraintRemoval { CarConstraint = constraint, Inspectorate_Id = other.Id });
            var own = Store(new CarConstraintRemoval { CarConstraint = constraint, Inspectorate_Id = Current.Inspectorate_Id });
            var dao = new CarConstraintDAO(new UnitOfWork(false));

            // With removals of both inspectorates the current one's is returned; the unsaved
            // constraint next carries only the foreign removal, which is then returned, and one
            // with no removals gives null.
            Assert.Equal(own.Id, dao.GetCurrentRemoval(dao.GetById(constraint.Id)).Id);
            Assert.Equal(foreign.Id, dao.GetCurrentRemoval(new CarConstraint { CarConstraintRemoval = { foreign } }).Id);
            Assert.Null(dao.GetCurrentRemoval(new CarConstraint()));
        }

        [Fact]
        public void GetByDateAndReasonAndTypeId_matches_the_date_exactly_and_the_reason_only_when_given()
        {
            var court = Constraint(arrest, "Суд");
            var bailiffs = Constraint(arrest, "ФССП");
            Constraint(arrest, "Суд", Imposed.AddMinutes(1));
            var several = Constraint(null, "Суд");
            Link(several, ban);
            var dao = new CarConstraintDAO(new UnitOfWork(false));

            // A null reason matches both reasons at the exact date; several is left out, as its
            // own type is null. A null type id selects several, with an empty reason acting like
            // no reason, and brings its single type link; "ФССП" then finds nothing, as several's
            // reason is "Суд".
            Assert.Equal(new[] { court.Id, bailiffs.Id }, dao.GetByDateAndReasonAndTypeId(Imposed, null, arrest.Id).Select(x => x.Id).OrderBy(x => x));
            Assert.Equal(new[] { court.Id }, dao.GetByDateAndReasonAndTypeId(Imposed, "Суд", arrest.Id).Select(x => x.Id));
            var untyped = dao.GetByDateAndReasonAndTypeId(Imposed, "", null).Single();
            Assert.Equal(several.Id, untyped.Id);
            Assert.Single(untyped.CarConstraintCarConstraintType);
            Assert.Empty(dao.GetByDateAndReasonAndTypeId(Imposed, "ФССП", null));
        }

        [Fact]
        public void Type_links_of_a_constraint_are_listed_with_inspector_and_type()
        {
            var constraint = Constraint(null, "ФССП");
            var arrestLink = Link(constraint, arrest);
            Link(constraint, ban);
            var dao = new CarConstraintCarConstraintTypeDAO(new UnitOfWork(false));

            var links = dao.Get(constraint.Id);

            Assert.Equal(2, links.Count);
            Assert.All(links, x => Assert.Equal(45, x.Inspector.Inspectorate.Code));
            // Filtering by type as well leaves only the arrest link; an unknown constraint id
            // gives an empty list, not an exception.
            Assert.Equal(new[] { arrestLink.Id }, dao.GetByConstraintAndType(constraint.Id, arrest.Id).Select(x => x.Id));
            Assert.Empty(dao.Get(-1));
        }

        [Fact]
        public void GetAllRemovedByConstraintRmoval_compares_the_reason_only_when_the_removal_has_one()
        {
            var constraint = Constraint(null, "ФССП");
            var court = Link(constraint, arrest, true, "Решение суда");
            var paid = Link(constraint, ban, true, "Оплата");
            Link(constraint, ban);
            var dao = new CarConstraintCarConstraintTypeDAO(new UnitOfWork(false));
            var removal = new CarConstraintRemoval { CarConstraint = constraint, Inspector_Id = inspector.Id, RemovalDate = Imposed, RemovalReason = "Оплата" };

            // Only removed links with the removal's reason come back: court has another reason and
            // the third link is not removed. A reason of one space is treated as none, so both
            // removed links return, still without the kept one.
            Assert.Equal(new[] { paid.Id }, dao.GetAllRemovedByConstraintRmoval(removal).Select(x => x.Id));
            removal.RemovalReason = " ";
            Assert.Equal(new[] { court.Id, paid.Id }, dao.GetAllRemovedByConstraintRmoval(removal).Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void CarConstraintRemoval_is_read_with_its_constraint_and_type_links()
        {
            var constraint = Constraint(null, "ФССП");
            Link(constraint, arrest);
            // Created through the DAO on Uow and saved there, then read through a separate unit of
            // work, where its constraint must bring its one type link.
            var dao = new CarConstraintRemovalDAO(Uow);
            var removal = dao.Create();
            removal.CarConstraint = constraint;
            removal.Inspectorate_Id = Current.Inspectorate_Id;
            Uow.SaveChanges();

            var loaded = new CarConstraintRemovalDAO(new UnitOfWork(false)).GetById(removal.Id);

            Assert.Equal(constraint.Id, loaded.CarConstraint.Id);
            Assert.Single(loaded.CarConstraint.CarConstraintCarConstraintType);
        }
    }
}
