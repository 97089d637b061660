/*
 * Covers the read-only register DAOs for car registrations, deregistrations, leasings, PSM and SVR
 * documents, aggregate documents, car export and car history. The fixture adds a second
 * inspectorate, code 12, with its own inspector, plus one car made in 2020. Registration stores
 * registrations of that car with work number W-1. Many register reads append a LogSelect row,
 * which Log reads back in Id order through a fresh UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class RegisterTests : DatabaseTest
    {
        /// <summary>
        /// The 15:00 time puts March.Date earlier than the operations, which shows that a period
        /// ending on a date still includes that whole day.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10, 15, 0, 0);
        private readonly Inspectorate other;
        private readonly Inspector inspector;
        private readonly Inspector foreignInspector;
        private readonly Car car;

        public RegisterTests()
        {
            other = Store(new Inspectorate { Code = 12 });
            inspector = Store(new Inspector { Inspectorate = Current.Inspectorate });
            foreignInspector = Store(new Inspector { Inspectorate = other });
            car = Store(new Car { IssueYear = 2020 });
        }

        /// <summary>
        /// PSM and SVR numbers stay null unless passed, so each register sees only the
        /// registrations given its number.
        /// </summary>
        private CarOperation Registration(DateTime date, Inspector by = null, int? psm = null, int? svr = null)
        {
            return Store(new CarOperation { OperationType_Id = 8, OperationDate = date, Inspector = by ?? inspector, Car = car, WorkNumber = "W-1", PsmSerie = "ТС", PsmNumber = psm, SvrSerie = "СВ", SvrNumber = svr });
        }

        private List<LogSelect> Log()
        {
            return new UnitOfWork(false).DbSet<LogSelect>().OrderBy(x => x.Id).ToList();
        }

        [Fact]
        public void CarOperationView_register_is_read_by_inspectorate_and_period_and_logged()
        {
            var first = Registration(March);
            var second = Registration(March.AddDays(5));
            var foreign = Registration(March, foreignInspector);
            var dao = new CarOperationViewDAO(Uow);

            // Null dates mean no period filter. The foreign inspector's registration falls outside
            // Current's inspectorate.
            Assert.Equal(new[] { first.Id, second.Id }, dao.Get(Current.Inspectorate, null, null).Select(x => x.Id));
            // An inspectorate with code 0 matches all inspectorates, so the foreign registration
            // appears. A period ending at March.Date still takes in the 15:00 operations.
            Assert.Equal(new[] { first.Id, foreign.Id }, dao.Get(Store(new Inspectorate { Code = 0 }), March.Date, March.Date).Select(x => x.Id).OrderBy(x => x));
            // A null inspectorate with only an end date returns all three.
            Assert.Equal(3, dao.Get(null, null, March.AddDays(5)).Count);
            Assert.Equal(first.OperationDate, dao.GetById(first.Id).OperationDate);
            // A missing id gives null. Lookups by id add no log row, so the log holds just the
            // three Get calls.
            Assert.Null(dao.GetById(-1));

            var log = Log();
            Assert.Equal(3, log.Count);
            Assert.All(log, x => Assert.Equal(LogReportConsts.RegisterCarOperation, x.RegisterName));
            // Missing dates print as nothing in the message.
            Assert.Equal("Инспекция: " + Current.Inspectorate_Id + ", c  по ", log[0].Message);
            Assert.Equal("Инспекция: Все, c 10.03.2026 по 10.03.2026", log[1].Message);
        }

        [Fact]
        public void CarOperationView_pages_with_search_sort_selected_ids_and_both_counts()
        {
            // Four registrations on consecutive days, plus one from the other inspectorate.
            var operations = Enumerable.Range(0, 4).Select(i => Registration(March.AddDays(i))).ToList();
            Registration(March, foreignInspector);
            IAbstractWebRegisterDAO<CarOperationView> dao = new CarOperationViewWebDAO(Uow);
            int count;
            ITotalCounter total;

            // Current's inspectorate between day 0 and day 3 gives four rows. The extra clause
            // drops operations[0], descending date order gives 3, 2, 1, and start offset 1 with
            // size 2 returns 2 and 1.
            var page = dao.GetWithPaging(Current.Inspectorate_Id, March, March.AddDays(3), 1, 2, "OperationDate DESC", " AND Id <> " + operations[0].Id, out count);
            // Ids passed in the list come back with IsChecked set.
            var marked = dao.GetWithPaging(null, null, null, 0, 10, null, null, out count, new List<long> { operations[1].Id });
            // A start date of day 3 alone leaves only operations[3], and the total counter reports
            // 1.
            var counted = dao.GetWithPaging(null, March.AddDays(3), null, 0, 10, "", "", out total);

            Assert.Equal(new[] { operations[2].Id, operations[1].Id }, page.Select(x => x.Id));
            // count comes from the second call, which has no filter and sees all five
            // registrations.
            Assert.Equal(5, count);
            Assert.Equal(new[] { operations[1].Id }, marked.Where(x => x.IsChecked).Select(x => x.Id));
            Assert.Equal(new[] { operations[3].Id }, counted.Select(x => x.Id));
            Assert.Equal(1, total.Count);
            // Each of the three paged reads logged once.
            Assert.Equal(3, Log().Count);
        }

        [Fact]
        public void CarDeregistrationOperationView_register_pages_through_the_web_interface()
        {
            var deregistration = Store(new CarDeregistrationOperation { OperationType_Id = 14, OperationDate = March, Inspector = inspector, Car = car });
            IAbstractWebRegisterDAO<CarDeregistrationOperationView> dao = new CarDeregistrationOperationViewWebDAO(Uow);
            int count;

            // A single paged read marks the listed id as checked and logs once under the
            // deregistration register.
            var page = dao.GetWithPaging(Current.Inspectorate_Id, March, March, 0, 10, "OperationDate ASC", null, out count, new List<long> { deregistration.Id });

            Assert.True(page.Single().IsChecked);
            Assert.Equal(car.Id, page.Single().Car_Id);
            Assert.Equal(LogReportConsts.RegisterCarDeregistrationOperation, Log().Single().RegisterName);
        }

        [Fact]
        public void LeasingView_register_pages_by_start_date_and_refuses_delete()
        {
            var company = Store(new LeasingCompany { Name = "Лизинг", IsActive = true, Inspectorate = Current.Inspectorate });
            var early = Store(new Leasing { Car = car, LeasingCompany = company, StartDate = March });
            var late = Store(new Leasing { Car = car, LeasingCompany = company, StartDate = March.AddMonths(1) });
            var dao = new LeasingViewWebDAO(Uow);
            int count;

            // The period filters on StartDate: from March plus one day, only the later leasing is
            // left.
            Assert.Equal(new[] { late.Id }, dao.GetWithPaging(Current.Inspectorate_Id, March.AddDays(1), null, 0, 10, "StartDate", out count).Select(x => x.Id));
            Assert.Equal(new[] { early.Id, late.Id }, dao.GetWithPaging(null, null, null, 0, 10, "StartDate", out count).Select(x => x.Id));
            // With size 1, one row comes back while count reports both leasings: 1 + 2 - 1 = 2.
            Assert.Equal(2, ((IAbstractWebRegisterDAO<LeasingView>)dao).GetWithPaging(null, null, null, 0, 1, null, null, out count).Count + count - 1);
            Assert.Equal(new[] { early.Id, late.Id }, dao.GetAll().Select(x => x.Id));
            // Delete throws NotImplementedException here, unlike the document registers below,
            // which throw NotSupportedException.
            Assert.Throws<NotImplementedException>(() => dao.Delete(early.Id));
        }

        [Fact]
        public void Psm_and_Svr_registers_list_the_documents_issued_and_refuse_delete()
        {
            // One registration carries only a PSM number and the other only an SVR number, so each
            // register lists just one.
            var withPsm = Registration(March, psm: 123);
            var withSvr = Registration(March, svr: 456);
            var psm = new PsmRegisterViewDAO(Uow);
            var svr = new SvrRegisterViewWebDAO(Uow);
            int count;

            Assert.Equal(new[] { withPsm.Id }, psm.Get(Current.Inspectorate, March, March).Select(x => x.Id));
            Assert.True(psm.GetWithPaging(null, null, null, 0, 5, null, null, out count, new List<long> { withPsm.Id }).Single().IsChecked);
            Assert.Equal(new[] { withSvr.Id }, ((IAbstractWebRegisterDAO<SvrRegisterView>)svr).GetWithPaging(null, null, null, 0, 5, null, null, out count).Select(x => x.Id));
            // The parameter-object DAO filters by inspectorate_Id, and the other inspectorate gets
            // nothing.
            Assert.Equal(new[] { withPsm.Id }, new PsmRegisterViewNewDAO(Uow).GetAll(new BaseQueryParam { inspectorate_Id = Current.Inspectorate_Id }).Select(x => x.Id));
            Assert.Empty(new PsmRegisterViewNewDAO(Uow).GetAll(new BaseQueryParam { inspectorate_Id = other.Id }));
            Assert.Throws<NotSupportedException>(() => psm.Delete(withPsm.Id));
            Assert.Throws<NotSupportedException>(() => svr.Delete(withSvr.Id));
            // Only the two PSM reads and the one SVR read are logged; GetAll on the
            // parameter-object DAO adds no row.
            Assert.Equal(new[] { LogReportConsts.RegisterPsm, LogReportConsts.RegisterPsm, LogReportConsts.RegisterSvr }, Log().Select(x => x.RegisterName));
        }

        [Fact]
        public void Aggregate_document_registers_split_issued_and_shown_documents_and_refuse_delete()
        {
            var operation = Registration(March);
            // IsShown decides the register: false goes to the issued register, true to the shown
            // one.
            var issued = Store(new AggregateDocument { CarOperation = operation, IsShown = false });
            var shown = Store(new AggregateDocument { CarOperation = operation, IsShown = true });
            var register = new AggregateDocumentRegisterViewDAO(Uow);
            IAbstractWebRegisterDAO<ShownAggregateDocumentRegisterView> shownRegister = new ShownAggregateDocumentRegisterViewWebDAO(Uow);
            int count;

            Assert.Equal(new[] { issued.Id }, register.Get(null, March, March).Select(x => x.Id));
            Assert.True(register.GetWithPaging(null, null, null, 0, 5, null, null, out count, new List<long> { issued.Id }).Single().IsChecked);
            // An empty BaseQueryParam still returns the issued document.
            Assert.Equal(new[] { issued.Id }, new AggregateDocumentRegisterViewNewDAO(Uow).GetAll(new BaseQueryParam()).Select(x => x.Id));
            Assert.Equal(new[] { shown.Id }, shownRegister.GetWithPaging(Current.Inspectorate_Id, March, March, 0, 5, null, null, out count, null).Select(x => x.Id));
            Assert.Throws<NotSupportedException>(() => register.Delete(issued.Id));
            Assert.Throws<NotSupportedException>(() => shownRegister.Delete(shown.Id));
        }

        [Fact]
        public void CarExportView_exports_all_cars_or_only_those_changed_after_a_stamp()
        {
            var second = Store(new Car());
            var dao = new CarExportViewDAO(Uow);
            // GetAll follows change order, so the fixture car comes first and then second.
            var all = dao.GetAll();
            Assert.Equal(new[] { car.Id, second.Id }, all.Select(x => x.Id));
            var last = all.Max(x => x.UpdateTimestamp);
            // GetCurrent returns only cars stamped after last, so nothing comes back yet.
            Assert.Empty(dao.GetCurrent(last));

            // An update that leaves IssueYear unchanged still moves the car's UpdateTimestamp past
            // last.
            Uow.ExecuteCommand("UPDATE CarSet SET IssueYear = IssueYear WHERE Id = {0}", car.Id);

            var changed = dao.GetCurrent(last).Single();
            Assert.Equal(car.Id, changed.Id);
            Assert.True(changed.UpdateTimestamp > last);
            // The updated car now sorts last in GetAll.
            Assert.Equal(car.Id, dao.GetAll().Last().Id);
        }

        [Fact]
        public void CarHistoryView_lists_a_cars_operations_newest_first_whole_or_paged()
        {
            var first = Registration(March);
            var second = Registration(March.AddDays(1));
            var third = Registration(March.AddDays(2));
            var dao = new CarHistoryViewWebDAO(Uow);
            int count;

            // Get takes a work number and an issue year and lists the newest operation first.
            Assert.Equal(new[] { third.Id, second.Id, first.Id }, dao.Get("W-1", 2020).Select(x => x.Id));
            // A null year drops the year filter, and 2019 matches none.
            Assert.Equal(3, dao.Get("W-1", null).Count);
            Assert.Empty(dao.Get("W-1", 2019));
            // The extra clause drops third. Offset 0 with size 1 gives second, and count 2 counts
            // the rows left after the clause.
            Assert.Equal(new[] { second.Id }, dao.GetWithPaging("W-1", 2020, 0, 1, "OperationDate DESC", " AND Id <> " + third.Id, out count).Select(x => x.Id));
            Assert.Equal(2, count);
        }
    }
}
