/*
 * Reads, saves and deletes car registration operations (CarOperation) through a shared Entity
 * Framework unit of work (_unitOfWork) and the CarOperation DbSet supplied by
 * AbstractOperationDAO. The two loaders fetch an operation with its car data and then call
 * Load/Get on sibling DAOs built on the same _unitOfWork. Those calls are made for their effect on
 * that context, since their return values are discarded. Save fills the Psm, Svr and Grz fields
 * from the attached special documents before handing off to SaveWithDelegate. Each delete method
 * runs guard queries that throw ApplicationException before it removes photocopies, clears charge
 * and EPGU references and commits. The remaining methods check aggregate and Psm numbers against
 * other cars, pick a vehicle category and run raw SQL lookups over views and table functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.Platform.Common.Delegates;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Registration.Interface;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Core.Data.Domain.Registration;
using IS.DaldeNia.Core.Data.Domain.Operation.Views;
using System.Diagnostics;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.EPGU;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// DAO for CarOperation rows. DbSet here yields CarOperation entities, and _unitOfWork is the
    /// context handed to every sibling DAO built inside these methods, unless a method opens its
    /// own UnitOfWork(false).
    /// </summary>
    public class CarOperationDAO : AbstractOperationDAO<CarOperation>, ICarOperationDAO
    {
        /// <summary>
        /// Passes the unit of work to the base class. Every DbSet query and every sibling DAO
        /// created with _unitOfWork shares it.
        /// </summary>
        public CarOperationDAO(UnitOfWorkBase context) : base(context)
        {
        }

        /// <summary>
        /// Loads one operation by primary key and then pulls its related documents through sibling
        /// DAOs on the same unit of work. Single throws when no row has this Id, so callers must
        /// pass an existing operation Id.
        /// </summary>
        public override CarOperation GetById(long id)
        {
            // Eager-loads the car's leasing with its removal record, the mark chain down to
            // MarkGroup, the origin factory, the operation type, the inspector and the engine type
            // in one query. LeasingRemoval and EngineType are loaded here but not in
            // GetByEPGUStatementId.
            var operation = DbSet
                .Include(x => x.Car.Leasing)
                .Include(x => x.Car.Leasing.LeasingRemoval)
                .Include(x => x.Car.Mark.CarName.MarkGroup).Include(x => x.Car.MarkOriginFactory).Include(x => x.OperationType)
                .Include(x => x.Inspector)
                .Include(x => x.EngineType)
                .Single(x => x.Id == id);
            // The assertion only reports when tracing is compiled in. It does not stop
            // Car_Id.Value below from throwing InvalidOperationException when the operation has no
            // car.
            Trace.Assert(operation.Car_Id.HasValue);
            //access operation documents
            var operationSpecialDocumentDAO = new OperationSpecialDocumentDAO(_unitOfWork);
            // The Load and Get results are discarded. Special documents, paid actions, aggregate
            // documents and submitted documents are looked up by the operation Id.
            operationSpecialDocumentDAO.Load(id);

            var paidActionDAO = new PaidActionDAO(_unitOfWork);
            paidActionDAO.Load(id);

            var aggregateDocumentDAO = new AggregateDocumentDAO(_unitOfWork);
            aggregateDocumentDAO.Load(id);

            var ownershipDocumentDAO = new OwnershipDocumentDAO(_unitOfWork);
            // Ownership documents and, below, Osago records are keyed by the car Id rather than
            // the operation Id, which is why the car link is required.
            ownershipDocumentDAO.Get(operation.Car_Id.Value);

            var submittedDocumentDAO = new SubmittedDocumentDAO(_unitOfWork);
            submittedDocumentDAO.Load(id);

            var osagoDAO = new OsagoDAO(_unitOfWork);
            osagoDAO.Get(operation.Car_Id.Value);

            return operation;
        }

        /// <summary>
        /// Finds the operation created from an EPGU statement and, when one exists, loads the same
        /// related documents as GetById. It returns null when no operation carries this statement
        /// Id. SingleOrDefault throws when more than one does.
        /// </summary>
        public CarOperation GetByEPGUStatementId(string EPGUStatement_Id)
        {
            // This include list is shorter than GetById's: it omits Leasing.LeasingRemoval and
            // EngineType.
            var operation = DbSet
                .Include(x => x.Car.Leasing)
                .Include(x => x.Car.Mark.CarName.MarkGroup).Include(x => x.Car.MarkOriginFactory).Include(x => x.OperationType)
                .Include(x => x.Inspector)
                .SingleOrDefault(x => x.EPGUStatement_Id == EPGUStatement_Id);

            // Documents are loaded only for a found operation, so a null result costs a single
            // query.
            if (operation != null)
            {
                //access operation documents
                var operationSpecialDocumentDAO = new OperationSpecialDocumentDAO(_unitOfWork);
                operationSpecialDocumentDAO.Load(operation.Id);

                var paidActionDAO = new PaidActionDAO(_unitOfWork);
                paidActionDAO.Load(operation.Id);

                var aggregateDocumentDAO = new AggregateDocumentDAO(_unitOfWork);
                aggregateDocumentDAO.Load(operation.Id);

                var ownershipDocumentDAO = new OwnershipDocumentDAO(_unitOfWork);
                // Car_Id.Value requires the found operation to have a car. A null Car_Id throws
                // InvalidOperationException here.
                ownershipDocumentDAO.Get(operation.Car_Id.Value);

                var submittedDocumentDAO = new SubmittedDocumentDAO(_unitOfWork);
                submittedDocumentDAO.Load(operation.Id);

                var osagoDAO = new OsagoDAO(_unitOfWork);
                osagoDAO.Get(operation.Car_Id.Value);
            }

            return operation;
        }

        /// <summary>
        /// Returns every operation of the car as the base Operation type: its CarOperation rows,
        /// which include special documents and their blocks, plus its CarDeregistrationOperation
        /// rows. The result order is not defined.
        /// </summary>
        public List<Operation> GetCarOperations(long CarId)
        {
            // AsEnumerable ends each EF query, so both sets are fetched separately and Union runs
            // in memory. Union drops only items that its default equality treats as equal.
            // Deregistration rows are loaded without special documents.
            return DbSet.Include(x => x.OperationType).Include(x => x.Inspector).Include(x => x.Inspector.Inspectorate)
                .Include(x => x.OperationSpecialDocument.Select(z => z.SpecialDocument.SpecialDocumentBlock))
                .Where(x => x.Car.Id == CarId)
                .AsEnumerable<Operation>()
                .Union(_unitOfWork.DbSet<CarDeregistrationOperation>()
                    .Include(x => x.OperationType).Include(x => x.Inspector).Include(x => x.Inspector.Inspectorate)
                    .Where(x => x.Car.Id == CarId).AsEnumerable<Operation>())
                .ToList();
        }

        /// <summary>
        /// Returns only the CarOperation rows of the car, with the mark chain and category loaded.
        /// Deregistration operations are not part of this result.
        /// </summary>
        public List<CarOperation> GetCarOperationsWhithoutDeregistration(long CarId)
        {
            return DbSet.Include(x => x.Car.Mark.CarName.MarkGroup).Include(x => x.Category)
                .Where(co => co.Car_Id == CarId)
                .ToList();
        }

        /// <summary>
        /// Returns the plate text for the car as it stands after its operations, built from the
        /// operation fields or taken from the car's DiscardGRZ.
        /// </summary>
        public string GetGrzByCarId(long carId)
        {
            // The join with OperationSet supplies the base operation columns, such as
            // OperationDate and OperationType_Id, so CarOperation can be materialised. carId fills
            // {0}, and the rows come back oldest first.
            var carOperations = _unitOfWork.ExecuteQuery<CarOperation>(@"SELECT * FROM OperationSet_CarOperation co JOIN OperationSet o ON o.Id = co.Id WHERE Car_Id = {0} ORDER BY o.OperationDate", carId).ToList();
            var curDiscardGRZ = string.Empty;

            foreach (var operation in carOperations)
            {
                // Operations arrive oldest first, so each later loop pass is newer; an operation
                // of type 8 pulls the car's DiscardGRZ only while no plate has been picked yet,
                // and is then skipped.
                if (operation.OperationType_Id == 8 && string.IsNullOrWhiteSpace(curDiscardGRZ))
                {
                    // Single throws when no car has carId, so a missing car ends the method with
                    // an exception rather than an empty result.
                    var car = _unitOfWork.DbSet<Car>().Single(x => x.Id == carId);
                    if (car != null && !string.IsNullOrWhiteSpace(car.DiscardGRZ))
                    {
                        curDiscardGRZ = car.DiscardGRZ;
                    }
                    // Such a type 8 operation does not contribute its own plate fields, even when
                    // it carries a series or a reissued plate.
                    continue;
                }

                if (!String.IsNullOrEmpty(operation.GrzSerie))
                {
                    // Builds "number serie code" with the number padded to four digits. For
                    // example, GrzNumber 7, GrzSerie XY and GrzCode 10 give "0007 XY 10". A null
                    // number leaves a leading space, as in " XY 10".
                    curDiscardGRZ = (operation.GrzNumber != null ? operation.GrzNumber.ToString().PadLeft(4, '0') : "") + " " + operation.GrzSerie + " " + operation.GrzCode;
                }

                // A reissued plate on the same operation is applied after the serie-built text, so
                // it wins within that operation.
                if (!String.IsNullOrEmpty(operation.ReissueGRZ))
                {
                    curDiscardGRZ = operation.ReissueGRZ;
                }
            }

            // Because newer operations are visited last, the plate of the newest operation that
            // holds one is returned. The result is an empty string when no operation holds a plate
            // and the car has no DiscardGRZ.
            return curDiscardGRZ;
        }

        /// <summary>
        /// Saves through Save using the inspector from Platform.DAL.Common.Current, with tracking
        /// turned on.
        /// </summary>
        public void SaveRegistrationOperation(CarOperation operation, bool isEdit, out string errorMessage, long personNumber,
        long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id)
        {
            Save(operation, Platform.DAL.Common.Current.Inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, true);
        }

        /// <summary>
        /// Copies the Psm, Svr and Grz values from the attached special documents onto the
        /// operation, stamps the car's edit date and saves through SaveWithDelegate. A new
        /// registration gets a car number inside that call. After a successful save it issues two
        /// in-place UPDATEs, one on the operation row when it was edited and one on the car's
        /// leasing row.
        /// </summary>
        public override void Save(CarOperation operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber,
        long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            // Records the engine model for the car's mark before saving. Mark_Id.Value requires
            // Car and Mark_Id to be set.
            EngineModelDAO.AddMarkEngineModelDistinct(operation.Car.Mark_Id.Value, operation.EngineModelName, operation.EnginePowerKW, operation.EnginePowerLS, operation.EngineVolume);

            // The document type is read from SpecialDocumentType_Id when it is set and from the
            // SpecialDocumentType navigation otherwise, so documents that carry only the
            // navigation still match. When several documents match, FirstOrDefault takes the first
            // in collection order.
            var psmSpecialDocument = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id.HasValue ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Psm).FirstOrDefault();
            if (psmSpecialDocument != null)
            {
                operation.PsmSerie = psmSpecialDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.PsmNumber = psmSpecialDocument.SpecialDocument.Number;
            }
            else
            {
                // With no Psm document attached, both fields are cleared, so removing the document
                // from an edited operation also clears the saved values.
                operation.PsmSerie = null;
                operation.PsmNumber = null;
            }

            var svrSpecialDocument = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id.HasValue ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Svr).FirstOrDefault();
            if (svrSpecialDocument != null)
            {
                operation.SvrSerie = svrSpecialDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.SvrNumber = svrSpecialDocument.SpecialDocument.Number;
            }
            else
            {
                // With no Svr document attached, the serie and number are cleared so they do not
                // keep the values of a detached document.
                operation.SvrSerie = null;
                operation.SvrNumber = null;
            }

            var grzSpecialDocument = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id.HasValue ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Grz).FirstOrDefault();
            if (grzSpecialDocument != null)
            {
                operation.GrzSerie = grzSpecialDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.GrzNumber = grzSpecialDocument.SpecialDocument.Number;
                // Besides serie and number, a Grz document supplies the code and subtype from its
                // block's InternalSubtype. All four fields are cleared together when no Grz
                // document is attached.
                operation.GrzCode = grzSpecialDocument.SpecialDocument.SpecialDocumentBlock.InternalSubtype.Code;
                operation.SubtypeTypeGRZ = grzSpecialDocument.SpecialDocument.SpecialDocumentBlock.InternalSubtype.SubtypeType;
            }
            else
            {
                operation.GrzSerie = null;
                operation.GrzNumber = null;
                operation.GrzCode = null;
                operation.SubtypeTypeGRZ = null;
            }

            // The car's LastDateEdit follows the operation date, including when an older operation
            // is edited.
            operation.Car.LastDateEdit = operation.OperationDate;

            // Captured before saving, so the later check can tell an insert from an update no
            // matter what Id holds afterwards.
            bool isNew = operation.Id == 0;

            // The delegate passed to SaveWithDelegate gives a car without a number (null or 0) a
            // new one from GetCarNumber, but only when isEdit is false. An edit keeps whatever
            // number the car has.
            SaveWithDelegate(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, () =>
            {
                if (!isEdit && (operation.Car.Number == null || operation.Car.Number == 0))
                {
                    operation.Car.Number = GetCarNumber();
                }

                // After the numbering step, the car number must be non-zero. An edit of a car
                // whose number is still 0 reaches this assertion.
                Trace.Assert(operation.Car.Number != 0, "Номер машины равен 0. Вероятно номер не был установлен.");

            }, true);

            // Id > 0 is used as the sign that the operation row exists after the save. With Id
            // still 0, neither UPDATE below runs.
            if (operation.Id > 0)
            {
                if (!isNew)
                {
                    // Rewrites Id with its own value, so no data changes. It runs only for
                    // operations that existed before this call, never right after an insert.
                    _unitOfWork.ExecuteCommand(@"UPDATE OperationSet_CarOperation SET Id = Id WHERE Id = {0}", operation.Id);
                }

                // The null-conditional access lets a car without a leasing record skip this step.
                if (operation.Car?.Leasing != null)
                {
                    if (operation.Car?.Leasing.Id > 0)
                    {
                        // Rewrites IsMortgagee with its current value on the car's leasing row. It
                        // runs only for a leasing record that already has a database Id.
                        _unitOfWork.ExecuteCommand(@"UPDATE LeasingSet SET IsMortgagee = IsMortgagee WHERE Id = {0}", operation.Car?.Leasing.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Проверка автомобиля на возможность удаления операций с привязкой к машине
        /// </summary>
        /// <param name="operation"></param>
        public void CheckCarOperationForDelete(CarOperation operation)
        {
            //Если запись есть о технических осмотрах
            if (_unitOfWork.DbSet<CheckupRegisteredCarOperation>().Any(x => x.CarOperation_Id == operation.Id))
            {
                // Both checks look for rows whose CarOperation_Id equals this operation's Id.
                // Callers run this before touching photocopies or references, so the exception
                // leaves those unchanged.
                throw new ApplicationException("По машине имеются записи технического осмотра. Удаление операции запрещено.");
            }

            //Если запись есть о залогах
            if (_unitOfWork.DbSet<MortgagedCar>().Any(x => x.CarOperation_Id == operation.Id))
            {
                throw new ApplicationException("По машине имеются записи регистрации залога. Удаление операции запрещено.");
            }
        }

        /// <summary>
        /// Удалить фотокопии из списка
        /// </summary>
        /// <param name="aggregateDocumentList"></param>
        private void RemovePhotocopy(List<AggregateDocument> aggregateDocumentList)
        {
            // The aggregate documents may come from another unit of work. Only their Ids are used,
            // and the photocopies themselves are found and removed through _unitOfWork.
            foreach (var ad in aggregateDocumentList)
            {
                // Photocopies are linked by Object_Id plus an ObjectType string, so the same Id
                // under another ObjectType belongs to a different object. The Any query is
                // followed by a second query that fetches the rows.
                var hasPhotocopies = _unitOfWork.DbSet<Photocopy>()
                    .Where(x => x.Object_Id == ad.Id && x.ObjectType == "AggregateDocument").Any();

                if (hasPhotocopies)
                {
                    var photocopyList = _unitOfWork.DbSet<Photocopy>()
                  .Where(x => x.Object_Id == ad.Id && x.ObjectType == "AggregateDocument").ToList();
                    foreach (var item in photocopyList)
                    {
                        // Removal is only marked on _unitOfWork. Nothing is saved here, so the
                        // deletion takes effect only when the caller's unit of work is saved.
                        _unitOfWork.DbSet<Photocopy>().Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Удалить фотокопии из списка
        /// </summary>
        /// <param name="ownershipDocumentList"></param>
        private void RemovePhotocopy(List<OwnershipDocument> ownershipDocumentList)
        {
            // Same as the aggregate-document overload but keyed by ObjectType OwnershipDocument.
            // Removals are again only marked on _unitOfWork.
            foreach (var od in ownershipDocumentList)
            {
                var hasPhotocopies = _unitOfWork.DbSet<Photocopy>()
                    .Where(x => x.Object_Id == od.Id && x.ObjectType == "OwnershipDocument").Any();

                if (hasPhotocopies)
                {
                    var photocopyList = _unitOfWork.DbSet<Photocopy>()
                  .Where(x => x.Object_Id == od.Id && x.ObjectType == "OwnershipDocument").ToList();
                    foreach (var item in photocopyList)
                    {
                        _unitOfWork.DbSet<Photocopy>().Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a change operation. It first refuses archived cars, except for one operation
        /// type, then runs the shared delete checks. It then removes the photocopies of the
        /// operation's aggregate documents, drops the charge reference, clears the EPGU link to
        /// this operation and finally deletes and commits.
        /// </summary>
        public void DeleteChangeOperation(CarOperation operation)
        {
            // Operations of type CarAggregateWithoutPsmOperation skip the archive check, so they
            // can be deleted even after the car was deregistered.
            if (operation.OperationType_Id != Core.Data.Consts.PlatformOperationTypeConsts.CarAggregateWithoutPsmOperation)
            {
                // Matches any deregistration whose car owns an operation with this Id, meaning the
                // same car as this operation.
                if (_unitOfWork.DbSet<CarDeregistrationOperation>().Any(x => x.Car.CarOperation.Any(y => y.Id == operation.Id)))
                {
                    throw new ApplicationException("По машине в архиве разрешено удаление только операции снятия с учета и операций снятия агрегатов без отметок в ПСМ.");
                }
            }

            // The guards run before any removal, so a refused delete leaves photocopies, charges
            // and EPGU links as they were.
            CheckCarOperationForDelete(operation);

            using (var photocopyUnitOfWork = new UnitOfWork(false))
            {
                // The list is read in a separate unit of work that is disposed after use. The
                // photocopy removals it drives are marked on _unitOfWork and committed with the
                // operation.
                var aggregateDocumentDAO = new AggregateDocumentDAO(photocopyUnitOfWork);
                var aggregateDocumentList = aggregateDocumentDAO.Get(operation.Id);
                RemovePhotocopy(aggregateDocumentList);
            }

            base.DeleteGISGMPChargeReference(operation.Id);
            using (var unitOfWork = new UnitOfWork(false))
            {
                var ePGURegistrationCarDAO = new EPGURegistrationCarDAO(unitOfWork);
                // Runs in its own unit of work, apart from the DeleteAndCommit on _unitOfWork that
                // follows.
                ePGURegistrationCarDAO.SetOperationNullAfterDeleteOperation(operation.Id);
            }
            base.DeleteAndCommit(operation.Id);
        }

        /// <summary>
        /// Deletes a registration operation together with its car. A long chain of guards must all
        /// pass first. Photocopies of the aggregate documents, ownership documents, the operation
        /// itself, leasing contracts and Osago contracts are then marked for removal on
        /// _unitOfWork. The charge reference and the EPGU link are dropped, the car is deleted
        /// through CarDAO, and the operation is deleted and committed.
        /// </summary>
        public void DeleteRegistrationOperation(CarOperation operation)
        {
            //Нельзя удалить, если есть операции "Внесение изменений"
            if (DbSet.Any(x => x.Car_Id == operation.Car_Id && x.Id != operation.Id))
            {
                // The check counts any other CarOperation of the same car, whatever its type. The
                // registration's own row is excluded by x.Id != operation.Id, so a car with only
                // this operation passes.
                throw new ApplicationException("Запрещено удалять операцию регистрации, пока не удалены все операции изменения.");
            }

            //Нельзя удалить, если есть операции "Снятие с учета"
            if (_unitOfWork.DbSet<CarDeregistrationOperation>().Any(x => x.Car.Id == operation.Car_Id))
            {
                throw new ApplicationException("Запрещено удалять операцию регистрации, пока не удалена операция снятия.");
            }

            // This check and the four after it refuse the delete when the car has constraints,
            // admonishment, prescription or presentment violations, or departures. Each check
            // queries by car Id.
            if (_unitOfWork.DbSet<CarConstraint>().Any(x => x.Car.Id == operation.Car_Id))
            {
                throw new ApplicationException("По машине имеются ограничения. Удаление операции запрещено.");
            }

            if (_unitOfWork.DbSet<AdmonishmentObjectViolation>().Any(x => x.Car.Id == operation.Car_Id))
            {
                throw new ApplicationException("По машине имеются предостережения. Удаление операции запрещено.");
            }

            if (_unitOfWork.DbSet<PrescriptionObjectViolation>().Any(x => x.Car.Id == operation.Car_Id))
            {
                throw new ApplicationException("По машине имеются предписания. Удаление операции запрещено.");
            }

            if (_unitOfWork.DbSet<PresentmentObjectViolation>().Any(x => x.Car.Id == operation.Car_Id))
            {
                throw new ApplicationException("По машине имеются представления. Удаление операции запрещено.");
            }

            if (_unitOfWork.DbSet<CarDeparture>().Any(x => x.Car.Id == operation.Car_Id))
            {
                throw new ApplicationException("По машине имеются убытия. Удаление операции запрещено.");
            }


            // The per-operation checks for checkups and mortgages run last, after all the
            // car-level guards.
            CheckCarOperationForDelete(operation);

            // The document lists come from a short-lived unit of work. Aggregate documents are
            // found by operation Id and ownership documents by car Id. Only their Ids are then
            // used to mark photocopies on _unitOfWork.
            using (var unitOfWork = new UnitOfWork(false))
            {
                var aggregateDocumentDAO = new AggregateDocumentDAO(unitOfWork);
                var aggregateDocumentList = aggregateDocumentDAO.Get(operation.Id);
                RemovePhotocopy(aggregateDocumentList);

                var ownershipDocumentDAO = new OwnershipDocumentDAO(unitOfWork);
                var ownershipDocumentList = ownershipDocumentDAO.Get(operation.Car_Id.Value);
                RemovePhotocopy(ownershipDocumentList);
            }

            //Удаляем созданные фотокопии
            var photocopyList = _unitOfWork.DbSet<Photocopy>()
                .Where(x => x.Object_Id == operation.Id && x.ObjectType == "CarOperation").ToList();
            // Photocopies attached directly to the operation, with ObjectType CarOperation, are
            // marked for removal on _unitOfWork.
            foreach (var p in photocopyList)
            {
                _unitOfWork.DbSet<Photocopy>().Remove(p);
            }

            //Удаляем созданные фотокопии в договорах залога
            using (var uow = new UnitOfWork(false))
            {
                // Leasing records are read through a separate unit of work, while their
                // photocopies, with ObjectType Leasing, are found and marked on _unitOfWork.
                var leasingDAO = new LeasingDAO(uow);
                var leasingList = leasingDAO.Get(operation.Car_Id.Value);
                foreach (var l in leasingList)
                {
                    var leasingPhotocopyList = _unitOfWork.DbSet<Photocopy>()
                        .Where(x => x.Object_Id == l.Id && x.ObjectType == "Leasing").ToList();
                    foreach (var p in leasingPhotocopyList)
                    {
                        _unitOfWork.DbSet<Photocopy>().Remove(p);
                    }
                }
            }

            //Удаляем созданные фотокопии в договорах страхования
            using (var uow = new UnitOfWork(false))
            {
                // Osago records for the car are read the same way as leasing, and their
                // photocopies, with ObjectType Osago, are marked on _unitOfWork.
                var OsagoDAO = new OsagoDAO(uow);
                var OsagoList = OsagoDAO.Get(operation.Car_Id.Value);
                foreach (var l in OsagoList)
                {
                    var OsagoPhotocopyList = _unitOfWork.DbSet<Photocopy>()
                        .Where(x => x.Object_Id == l.Id && x.ObjectType == "Osago").ToList();
                    foreach (var p in OsagoPhotocopyList)
                    {
                        _unitOfWork.DbSet<Photocopy>().Remove(p);
                    }
                }
            }

            base.DeleteGISGMPChargeReference(operation.Id);

            using (var unitOfWork = new UnitOfWork(false))
            {
                var ePGURegistrationCarDAO = new EPGURegistrationCarDAO(unitOfWork);
                ePGURegistrationCarDAO.SetOperationNullAfterDeleteOperation(operation.Id);
            }

            // CarDAO shares _unitOfWork, so the car deletion sits in the same context as the
            // photocopy removals and the operation deletion that follows.
            var carDAO = new CarDAO(_unitOfWork);
            carDAO.Delete(operation.Car_Id.Value);
            base.DeleteAndCommit(operation.Id);
        }

        /// <summary>
        /// Looks for an archived car with the given work number. It returns null for a value that
        /// IsNotAggregateNumber rejects, and null when no match exists. Otherwise it returns the
        /// CarView of the newest matching operation's car, loaded in its own unit of work.
        /// </summary>
        public object CheckWorkNumberOnArchive(string workNumber)
        {
            object carView;

            if (CarOperation.IsNotAggregateNumber(workNumber))
            {
                return null;
            }
            else
            {
                // A car counts as archived here when it has at least one deregistration operation.
                // Among matches, the newest OperationDate wins.
                var carOperation = DbSet
                        .Include(x => x.Car)
                        .Where(x => x.WorkNumber == workNumber && x.Car.CarDeregistrationOperation.Any())
                        .OrderByDescending(x => x.OperationDate)
                        .FirstOrDefault();

                if (carOperation != null)
                {
                    using (var unitOfWork = new UnitOfWork(false))
                    {
                        carView = new CarViewDAO(unitOfWork).GetByCarId(carOperation.Car.Id);
                    }
                }
                else
                {
                    return null;
                }
            }
            return carView;
        }

        /// <summary>
        /// Поиск ПСМ по указанной серии и номеру в архиве
        /// </summary>
        /// <param name="psmSerie">Серия ПСМ</param>
        /// <param name="psmNumber">Номер ПСМ</param>
        /// <returns>Все найденные ПСМ</returns>
        public object CheckPsmOnArchive(string psmSerie, int? psmNumber)
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                if (psmNumber == null)
                {
                    return null;
                }
                if (string.IsNullOrWhiteSpace(psmSerie))
                {
                    return null;
                }
                var carView = new CarViewDAO(unitOfWork).GetByPsmOnArchive(string.Format("{0} {1:000000}", psmSerie, psmNumber));

                if (carView != null)
                {
                    return carView;
                }

                return null;
            }
        }

        /// <summary>
        /// Проверка уникальности номера агрегата
        /// </summary>
        /// <param name="carOperation">Объект на котором необходимо проверить</param>
        /// <param name="propertyName">Наименование поля (ICarOperation)</param>
        /// <param name="message">Сообщение об ошибке если номер не уникален</param>
        /// <returns>Объект именно с такими номерами</returns>
        public object CheckNumbers(ICheckNumbers carOperation, string propertyName, out string message, bool isRegistration = true)
        {
            try
            {
                using (var unitOfWork = new UnitOfWork(false))
                {
                    // Reflection reads the property by name. For a name the type lacks,
                    // GetProperty returns null, the call throws NullReferenceException, and the
                    // catch below turns it into the error message.
                    var val = carOperation.GetType().GetProperty(propertyName).GetValue(carOperation, null);

                    if (val == null || string.IsNullOrWhiteSpace(val.ToString()))
                    {
                        message = null;
                        return null;
                    }

                    // The name test is case-insensitive, but the branches below compare names
                    // exactly. A name that differs only in case therefore passes here and then
                    // reaches the NotSupportedException, which becomes the error message.
                    if (propertyName.Equals("WorkNumber", StringComparison.CurrentCultureIgnoreCase)
                        || propertyName.Equals("EngineNumber", StringComparison.CurrentCultureIgnoreCase)
                        || propertyName.Equals("TransmissionNumber", StringComparison.CurrentCultureIgnoreCase)
                        || propertyName.Equals("MainAxleNumber", StringComparison.CurrentCultureIgnoreCase)
                        || propertyName.Equals("OtherAxleNumbers", StringComparison.CurrentCultureIgnoreCase)
                        )
                    {
                        // A value that IsNotAggregateNumber flags becomes an empty string, so the
                        // next check skips every query and the method returns no match.
                        val = !CarOperation.IsNotAggregateNumber(val as string) ? val : string.Empty;
                    }

                    if (val != null && !string.IsNullOrWhiteSpace(val.ToString()))
                    {
                        string sql = "";
                        // With isRegistration true, the query excludes the operation's own car.
                        // For EngineNumber the final text is "SELECT TOP(1) Car_Id FROM
                        // vwCarActual WHERE Car_Id <> {0} AND EngineNumber = {1}". Without it, {0}
                        // is still passed but not referenced.
                        if (isRegistration)
                        {
                            sql = "SELECT TOP(1) Car_Id FROM vwCarActual WHERE Car_Id <> {0} AND ";
                        }
                        else
                        {
                            sql = "SELECT TOP(1) Car_Id FROM vwCarActual WHERE ";
                        }


                        if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.WorkNumber))
                        {
                            // The theft lookup uses the typed WorkNumber property rather than val.
                            // Only records with no DateReturn, that is still open, count.
                            var stealingOperation = unitOfWork.DbSet<Stealing>().FirstOrDefault(x => x.WorkNumber == carOperation.WorkNumber &&
                                    x.DateReturn == null);
                            if (stealingOperation != null && !CarOperation.IsNotAggregateNumber(carOperation.WorkNumber))
                            {
                                message = CarDAO.GetCheckNumberStealingMessage(stealingOperation, "заводским номером");
                                return stealingOperation;
                            }

                            sql += "WorkNumber = {1}";
                            // Car_Id fills {0} and the number fills {1}. When isRegistration is
                            // false the query still runs, but its result is ignored by the
                            // condition below.
                            var carId = unitOfWork.ExecuteQuery<long?>(sql, carOperation.Car_Id, carOperation.WorkNumber).FirstOrDefault();

                            if ((((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.WorkNumber))) && isRegistration))
                            {
                                using (var carViewUnitOfWork = new UnitOfWork(false))
                                {
                                    var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                    message = CarDAO.GetCheckNumberMessage(carView, "заводским номером");
                                    return carView;
                                }
                            }
                        }
                        else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.TransmissionNumber))
                        {
                            // The transmission, engine, main axle and other axle branches repeat
                            // the work-number steps: open theft first, then the vwCarActual query.
                            // Each passes its own label into the message.
                            var stealingOperation = unitOfWork.DbSet<Stealing>().FirstOrDefault(x => x.TransmissionNumber == carOperation.TransmissionNumber &&
                                    x.DateReturn == null);

                            if (stealingOperation != null && !CarOperation.IsNotAggregateNumber(carOperation.TransmissionNumber))
                            {
                                message = CarDAO.GetCheckNumberStealingMessage(stealingOperation, "номером КПП");
                                return stealingOperation;
                            }

                            sql += "TransmissionNumber = {1}";
                            var carId = unitOfWork.ExecuteQuery<long?>(sql, carOperation.Car_Id, carOperation.TransmissionNumber).FirstOrDefault();

                            if ((((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.TransmissionNumber))) && isRegistration))
                            {
                                using (var carViewUnitOfWork = new UnitOfWork(false))
                                {
                                    var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                    message = CarDAO.GetCheckNumberMessage(carView, "номером КПП");
                                    return carView;
                                }
                            }
                        }
                        else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.EngineNumber))
                        {
                            var stealingOperation = unitOfWork.DbSet<Stealing>().FirstOrDefault(x => x.EngineNumber == carOperation.EngineNumber &&
                                    x.DateReturn == null);

                            if (stealingOperation != null && !CarOperation.IsNotAggregateNumber(carOperation.EngineNumber))
                            {
                                message = CarDAO.GetCheckNumberStealingMessage(stealingOperation, "номером двигателя");
                                return stealingOperation;
                            }

                            sql += "EngineNumber = {1}";
                            var carId = unitOfWork.ExecuteQuery<long?>(sql, carOperation.Car_Id, carOperation.EngineNumber).FirstOrDefault();

                            if ((((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.EngineNumber))) && isRegistration))
                            {
                                using (var carViewUnitOfWork = new UnitOfWork(false))
                                {
                                    var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                    message = CarDAO.GetCheckNumberMessage(carView, "номером двигателя");
                                    return carView;
                                }
                            }
                        }
                        else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.MainAxleNumber))
                        {
                            var stealingOperation = unitOfWork.DbSet<Stealing>().FirstOrDefault(x => x.MainAxleNumber == carOperation.MainAxleNumber &&
                                    x.DateReturn == null);

                            if (stealingOperation != null && !CarOperation.IsNotAggregateNumber(carOperation.MainAxleNumber))
                            {
                                message = CarDAO.GetCheckNumberStealingMessage(stealingOperation, "номером основного моста");
                                return stealingOperation;
                            }

                            sql += "MainAxleNumber = {1}";
                            var carId = unitOfWork.ExecuteQuery<long?>(sql, carOperation.Car_Id, carOperation.MainAxleNumber).FirstOrDefault();

                            if ((((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.MainAxleNumber))) && isRegistration))
                            {
                                using (var carViewUnitOfWork = new UnitOfWork(false))
                                {
                                    var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                    message = CarDAO.GetCheckNumberMessage(carView, "номером основного моста");
                                    return carView;
                                }
                            }
                        }
                        else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.OtherAxleNumbers))
                        {
                            // Stealing stores this value as OtherAxleNumber, while the operation
                            // and vwCarActual use OtherAxleNumbers.
                            var stealingOperation = unitOfWork.DbSet<Stealing>().FirstOrDefault(x => x.OtherAxleNumber == carOperation.OtherAxleNumbers &&
                                    x.DateReturn == null);

                            if (stealingOperation != null && !CarOperation.IsNotAggregateNumber(carOperation.OtherAxleNumbers))
                            {
                                message = CarDAO.GetCheckNumberStealingMessage(stealingOperation, "номером дополнительного моста");
                                return stealingOperation;
                            }

                            sql += "OtherAxleNumbers = {1}";
                            var carId = unitOfWork.ExecuteQuery<long?>(sql, carOperation.Car_Id, carOperation.OtherAxleNumbers).FirstOrDefault();

                            if ((((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.OtherAxleNumbers))) && isRegistration))
                            {
                                using (var carViewUnitOfWork = new UnitOfWork(false))
                                {
                                    var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                    message = CarDAO.GetCheckNumberMessage(carView, "номером дополнительного моста");
                                    return carView;
                                }
                            }
                        }
                        else
                            throw new NotSupportedException(string.Format("Неизвестное наименование поля номерного агрегата: {0}", propertyName));
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including an unknown property name, is reported through message
                // with a null result. It never reaches the caller as an exception.
                message = "Произошла ошибка при проверке номеров. " + ExceptionHelper.GetFullMessage(exception);
                return null;
            }

            // Reached when no theft or other car matched, or when isRegistration was false and no
            // theft matched.
            message = null;
            return null;
        }

        /// <summary>
        /// Looks for a car already holding this car's discard Psm. It returns that car only when it
        /// has no deregistration record. It returns null when none is found, when the found car is
        /// deregistered, or on any exception.
        /// </summary>
        public Car CheckPsmForRegestration(Car car)
        {
            try
            {
                // Unlike CheckPsmOnArchive, the number is not zero-padded. Serie AB and number 123
                // give "AB 123".
                string psmFull = car.DiscardPsmSerie + " " + car.DiscardPsmNumber.ToString();

                // SQL gives AND priority over OR, so this matches (DiscardPsmSerie and
                // DiscardPsmNumber) or a Psm equal to the combined text.
                string querySqlPsm = @"SELECT TOP(1) * FROM CarSet WHERE DiscardPsmSerie = {0} and DiscardPsmNumber = {1} or Psm = {2}";
                Car carPsm = _unitOfWork.ExecuteQuery<Car>(querySqlPsm, car.DiscardPsmSerie, car.DiscardPsmNumber, psmFull).FirstOrDefault();

                string querySqlCarDeregistration = @"SELECT TOP(1) * FROM vwCarDeregistrationOperation WHERE Car_Id = {0}";
                if (carPsm != null)
                {
                    var carDeregistration = _unitOfWork.ExecuteQuery<CarDeregistrationOperationView>(querySqlCarDeregistration, carPsm.Id).FirstOrDefault();
                    // Only a car absent from vwCarDeregistrationOperation is returned, so
                    // deregistered holders of the same Psm do not block.
                    if (carDeregistration == null)
                    {
                        return carPsm;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Like CheckNumbers but with no theft check and no exclusion of the operation's own car.
        /// Any actual car with the number is reported, its own included. Queries run on
        /// _unitOfWork, and only the CarView fetch opens its own unit of work.
        /// </summary>
        public object CheckNumbersWithoutStealing(ICheckNumbers carOperation, string propertyName, out string message)
        {
            try
            {
                var val = carOperation.GetType().GetProperty(propertyName).GetValue(carOperation, null);

                // Values rejected by IsNotAggregateNumber skip the lookup, so they return null
                // with a null message.
                if (val != null && !string.IsNullOrWhiteSpace(val.ToString()) && !CarOperation.IsNotAggregateNumber(val.ToString()))
                {
                    var sql = "SELECT TOP(1) Car_Id FROM vwCarActual WHERE ";

                    if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.WorkNumber))
                    {
                        // The number is the only parameter and fills {0}. For TransmissionNumber
                        // the text becomes "SELECT TOP(1) Car_Id FROM vwCarActual WHERE
                        // TransmissionNumber = {0}".
                        sql += "WorkNumber = {0}";
                        var carId = _unitOfWork.ExecuteQuery<long?>(sql, carOperation.WorkNumber).FirstOrDefault();
                        if ((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.WorkNumber)))
                        {                            
                            
                            using (var carViewUnitOfWork = new UnitOfWork(false))
                            {
                                var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                message = CarDAO.GetCheckNumberMessage(carView, "заводским номером");
                                return carView;
                            }
                        }
                    }
                    else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.TransmissionNumber))
                    {
                        sql += "TransmissionNumber = {0}";
                        var carId = _unitOfWork.ExecuteQuery<long?>(sql, carOperation.TransmissionNumber).FirstOrDefault();
                        if ((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.TransmissionNumber)))
                        {
                            
                            using (var carViewUnitOfWork = new UnitOfWork(false))
                            {
                                var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                message = CarDAO.GetCheckNumberMessage(carView, "номером КПП");
                                return carView;
                            }
                        }
                    }
                    else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.EngineNumber))
                    {
                        sql += "EngineNumber = {0}";
                        var carId = _unitOfWork.ExecuteQuery<long?>(sql, carOperation.EngineNumber).FirstOrDefault();
                        if ((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.EngineNumber)))
                        {
                            
                            using (var carViewUnitOfWork = new UnitOfWork(false))
                            {
                                var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                message = CarDAO.GetCheckNumberMessage(carView, "номером двигателя");
                                return carView;
                            }
                        }
                    }
                    else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.MainAxleNumber))
                    {
                        sql += "MainAxleNumber = {0}";
                        var carId = _unitOfWork.ExecuteQuery<long?>(sql, carOperation.MainAxleNumber).FirstOrDefault();
                        if ((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.MainAxleNumber)))
                        {                            
                            using (var carViewUnitOfWork = new UnitOfWork(false))
                            {
                                var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                message = CarDAO.GetCheckNumberMessage(carView, "номером основного моста");
                                return carView;
                            }
                        }
                    }
                    else if (propertyName == ReflectionHelper.GetPropertyName<CarOperation>(x => x.OtherAxleNumbers))
                    {
                        sql += "OtherAxleNumbers = {0}";
                        var carId = _unitOfWork.ExecuteQuery<long?>(sql, carOperation.OtherAxleNumbers).FirstOrDefault();
                        if ((carId != null && !CarOperation.IsNotAggregateNumber(carOperation.OtherAxleNumbers)))
                        {
                            using (var carViewUnitOfWork = new UnitOfWork(false))
                            {
                                var carView = new CarViewDAO(carViewUnitOfWork).GetByCarId(carId.Value);
                                message = CarDAO.GetCheckNumberMessage(carView, "номером дополнительного моста");
                                return carView;
                            }
                        }
                    }
                    else
                        throw new NotSupportedException(string.Format("Неизвестное наименование поля номерного агрегата: {0}", propertyName));
                }
            }
            catch (Exception exception)
            {
                // Exceptions, including an unknown or mistyped property name, come back as an
                // error message with a null result.
                message = "Произошла ошибка при проверке номеров. " + ExceptionHelper.GetFullMessage(exception);
                return null;
            }

            message = null;
            return null;
        }

        /// <summary>
        /// Возвращает категорию ТС c AIII
        /// </summary>
        /// <param name="carOperation"></param>
        /// <returns></returns>
        public long? GetCategory(CarOperation carOperation)
        {
            // Without a mark or car name the group cannot be resolved, so no category is returned.
            if (carOperation.Car.Mark == null || carOperation.Car.Mark.CarName == null)
            {
                return null;
            }

            //Прицепы не имеют категорий

            if (MarkGroupDAO.GetLevel1MarkGroup(carOperation.Car.Mark.CarName.MarkGroup_Id) == MarkGroupConsts.Trailer)
            {
                return null;
            }

            //Сельскохозяйственные тракторы, самоходные шасси и самоходные машины получают категорию F.
            if (MarkGroupDAO.GetLevel1MarkGroup(carOperation.Car.Mark.CarName.MarkGroup_Id) == MarkGroupConsts.Agricultural)
            {
                return CategoryConsts.F;
            }

            //Квадрициклы, мотоциклы, снегоходы получают категорию AI независимо от их рабочего объема цилиндров двигателя внутреннего сгорания или мощности электродвигателя
            if (MarkGroupDAO.GetLevel1MarkGroup(carOperation.Car.Mark.CarName.MarkGroup_Id) == MarkGroupConsts.Other &&
                (carOperation.Car.Mark.CarName.MarkGroup_Id == MarkGroupConsts.Snowmobile ||
                carOperation.Car.Mark.CarName.MarkGroup_Id == MarkGroupConsts.Moto ||
                carOperation.Car.Mark.CarName.MarkGroup_Id == MarkGroupConsts.Kvadro))
            {
                return CategoryConsts.AI;
            }

            // A missing power counts as 0, so it yields B. This rule comes before the mover-type
            // checks, so a wheeled or caterpillar machine under 25.7 kW also gets B.
            if (carOperation.EnginePowerKWRounded.GetValueOrDefault() < 25.7M)
            {
                return CategoryConsts.B;
            }

            // Example: a wheeled machine of 80 kW gets C, while one of 150 kW gets D.
            if (carOperation.Car.Mark.MoverType_Id == MoverTypeConsts.Wheeled)
            {
                if (carOperation.EnginePowerKWRounded.GetValueOrDefault() < 110.30M)
                {
                    return CategoryConsts.C;
                }
                else
                {
                    return CategoryConsts.D;
                }
            }

            if (carOperation.Car.Mark.MoverType_Id == MoverTypeConsts.Catterpillar)
            {
                return CategoryConsts.E;
            }

            // Reached only by machines of at least 25.7 kW that are neither wheeled nor
            // caterpillar. Those over 3500 get AIII, and the rest fall through to AI.
            if (carOperation.Car.Mark.Mass > 3500.00M)
            {
                return CategoryConsts.AIII;
            }

            return CategoryConsts.AI;
        }

        /// <summary>
        /// Возвращает Id ТС по Id операционной машины
        /// </summary>
        /// <param name="carOperationId"></param>
        /// <returns></returns>
        public long GetCarIdByCarOperationId(long carOperationId)
        {
            return DbSet.Where(co => co.Id == carOperationId).Select(co => co.Car_Id).First().Value;
        }

        /// <summary>
        /// Возвращает данные транспортного средства по ГРЗ без учета владельца
        /// </summary>
        /// <param name="Grz"></param>
        /// <param name="GrzOriginal"></param>
        /// <param name="inspectorate_Id"></param>
        /// <returns></returns>
        public CarView GetCarIdByGrz(string Grz, string GrzOriginal, long inspectorate_Id)
        {
            return _unitOfWork.ExecuteQuery<CarView>(@"SELECT TOP(1) co.* FROM vwCar co WHERE (IssuedGrz={0} OR IssuedGrz={2}) AND Inspectorate_Id={1} ORDER BY co.IsArchive, co.RegistrationDate DESC", Grz, inspectorate_Id, GrzOriginal)
                .FirstOrDefault();
        }

        /// <summary>
        /// Same lookup without the inspectorate filter. Here {1} is GrzOriginal.
        /// </summary>
        public CarView GetCarIdByGrzAllInspectorate(string Grz, string GrzOriginal)
        {
            return _unitOfWork.ExecuteQuery<CarView>(@"SELECT TOP(1) co.* FROM vwCar co WHERE (IssuedGrz={0} OR IssuedGrz={1}) ORDER BY co.IsArchive, co.RegistrationDate DESC", Grz, GrzOriginal)
              .FirstOrDefault();
        }

        /// <summary>
        /// Matches only the issued plate Grz, with no original-plate alternative, for one person in
        /// one inspectorate. The ordering is the same.
        /// </summary>
        public CarView GetCarIdByGrzAndPersonId(string Grz, long person_Id, long inspectorate_Id)
        {
            return _unitOfWork.ExecuteQuery<CarView>(@"SELECT TOP(1) co.* FROM vwCar co WHERE IssuedGrz={0} AND co.Person_Id={1} AND Inspectorate_Id={2} ORDER BY co.IsArchive, co.RegistrationDate DESC", Grz, person_Id, inspectorate_Id)
                .FirstOrDefault();
        }

        /// <summary>
        /// Same as the person lookup but across all inspectorates.
        /// </summary>
        public CarView GetCarIdByGrzAndPersonIdAllInspectorate(string Grz, long person_Id)
        {
            return _unitOfWork.ExecuteQuery<CarView>(@"SELECT TOP(1) co.* FROM vwCar co WHERE IssuedGrz={0} AND co.Person_Id={1} ORDER BY co.IsArchive, co.RegistrationDate DESC", Grz, person_Id)
                .FirstOrDefault();
        }

        /// <summary>
        /// Возвращает данные транспортного средства по номеру собственника в базе
        /// Если находится несколько записей - архивная перезаписывается активной в случае наличия последней
        /// </summary>
        /// <param name="Grz"></param>
        /// <param name="personNumber"></param>
        /// <param name="workNumber">WorkNumber для лучшей идентификации машины при смене учетного номера</param>
        /// <returns></returns>
        public CarView GetCarIdByGrzAndPersonNumberAllInspectorate(string Grz, long personNumber, string workNumber = null)
        {
            var result = _unitOfWork.ExecuteQuery<CarView>(@"SELECT TOP(1) co.* FROM vwCar co WHERE IssuedGrz={0} AND co.PersonNumber={1} ORDER BY co.IsArchive, co.RegistrationDate DESC", Grz, personNumber)
                .FirstOrDefault();

            CarView resultWorkNumber = null;
            if (result == null || result.IsArchive == true)
            {
                if (!string.IsNullOrWhiteSpace(workNumber))
                {
                    resultWorkNumber = _unitOfWork.ExecuteQuery<CarView>(@"SELECT TOP(1) co.* FROM vwCar co WHERE WorkNumber={0} AND co.PersonNumber={1} ORDER BY co.IsArchive, co.RegistrationDate DESC", workNumber, personNumber)
                        .FirstOrDefault();
                    // The replacement happens whenever the work-number lookup finds a row, even an
                    // archived one. A found row is never replaced with null.
                    if (resultWorkNumber != null)
                        result = resultWorkNumber;
                }
            }

            return result;
        }

        /// <summary>
        /// Lists the Psm and Svr values of each car operation, oldest first, with the operation
        /// type name and Id. A car with no operations gives an empty list.
        /// </summary>
        public List<PsmSvr> GetCarPsmSvr(long carId)
        {
            var carPsmSvrList = new List<PsmSvr>();
            var operations = _unitOfWork.DbSet<CarOperation>()
                .Where(e => e.Car_Id.Value == carId)
                .OrderBy(e => e.OperationDate);
            // The projection runs in SQL and fetches only these columns plus the operation type
            // name, so no full entities are loaded. The rows are then copied into PsmSvr objects.
            var operationRows = operations.Select(e => new
            {
                e.SvrSerie,
                e.SvrNumber,
                e.PsmSerie,
                e.PsmNumber,
                e.OperationDate,
                OperationType = e.OperationType.Name,
                OperationId = e.Id
            }).ToList();
            foreach (var e in operationRows)
            {
                PsmSvr carPsmSvr = new PsmSvr();
                carPsmSvr.SvrSerie = e.SvrSerie;
                carPsmSvr.SvrNumber = e.SvrNumber;
                carPsmSvr.PsmSerie = e.PsmSerie;
                carPsmSvr.PsmNumber = e.PsmNumber;
                carPsmSvr.OperationDate = e.OperationDate;
                carPsmSvr.OperationType = e.OperationType;
                carPsmSvr.OperationId = e.OperationId;
                carPsmSvrList.Add(carPsmSvr);
            }
            return carPsmSvrList;
        }

        /// <summary>
        /// Counts only CarOperation rows, so deregistration operations are not included.
        /// </summary>
        public int GetCountOperations(long carId)
        {
            var operations = _unitOfWork.DbSet<CarOperation>()
                .Where(e => e.Car_Id.Value == carId);
            return operations.Count();
        }

        public string GetFullEmpoweredName(long juridicalPerson_Id)
        {
            var juridicalPersons = _unitOfWork.DbSet<JuridicalPerson>()
                .Where(e => e.Id == juridicalPerson_Id);
            var juridicalPerson = juridicalPersons.FirstOrDefault();
            // Looks up a juridical person by its Id. FirstOrDefault can return null, and then the property access throws.
            return juridicalPerson.FullEmpoweredName;
        }

        /// <summary>
        /// endDate is passed one day later, so an end at midnight of a day reaches the function as
        /// midnight of the next day. A null inspectorate_id is passed through to the function as
        /// is.
        /// </summary>
        public List<ReissueGRZView> GetReissueGRZOperation(long? inspectorate_id, DateTime beginDate, DateTime endDate)
        {
            var sql = "SELECT * FROM fnReissueGRZ({0},{1},{2})";
            return _unitOfWork.ExecuteQuery<ReissueGRZView>(sql, inspectorate_id, beginDate, endDate.AddDays(1)).ToList();
        }

        /// <summary>
        /// Returns one RegistrationDate per vwCar row of the car, in the order the view returns
        /// them.
        /// </summary>
        public List<DateTime> GetDateRegistrationList(long carId)
        {
            string sql = @"SELECT RegistrationDate FROM dbo.vwCar vcs WHERE vcs.Car_Id = {0}";
            return _unitOfWork.ExecuteQuery<DateTime>(sql, carId).ToList();
        }

        /// <summary>
        /// Returns the dates of the car's operations whose OperationType_Id is 25, with no ordering
        /// specified.
        /// </summary>
        public List<DateTime> GetChangeOperationDateList(long carId)
        {
            string sql = @"SELECT os.OperationDate
                            FROM OperationSet_CarOperation
                                 JOIN dbo.OperationSet os ON os.Id = dbo.OperationSet_CarOperation.Id
                            WHERE dbo.OperationSet_CarOperation.Car_Id = {0} AND os.OperationType_Id = 25";

            return _unitOfWork.ExecuteQuery<DateTime>(sql, carId).ToList();
        }

        /// <summary>
        /// Dates of the car's deregistration operations, read from the deregistration subtype table
        /// joined with OperationSet.
        /// </summary>
        public List<DateTime> GetDateDeregestrationList(long carId)
        {
            var sql = @"SELECT os.OperationDate
                                FROM dbo.OperationSet_CarDeregistrationOperation oscdo
                                     JOIN dbo.OperationSet os ON os.Id = oscdo.Id
                                WHERE oscdo.Car_Id = {0};";

            return _unitOfWork.ExecuteQuery<DateTime>(sql, carId).ToList();
        }

        /// <summary>
        /// Passes inspectorate, year and person type to the report function unchanged, so null
        /// filters reach it as null.
        /// </summary>
        public List<ReportCheckupByOwner> CheckupByOwnerOnYear(long? inspectorate_id, int year, long? personType)
        {
            return _unitOfWork.ExecuteQuery<ReportCheckupByOwner>("SELECT * FROM fnReportChechupOnYear({0},{1},{2})", inspectorate_id, year, personType).ToList();
        }

        /// <summary>
        /// Returns the newest operation of the car with the given Svr serie and number, with its
        /// inspector's inspectorate loaded, or null when none matches.
        /// </summary>
        public CarOperation GetLastSvrRegistartionOperation(long car_Id, string svrSerie, int svrNumber)
        {
            return DbSet
                .Include(x => x.Inspector.Inspectorate)
                .Where(p => p.Car_Id == car_Id && p.SvrSerie == svrSerie && p.SvrNumber == svrNumber)
                .OrderByDescending(p => p.OperationDate)
                .FirstOrDefault();
        }


        ///<summary>
        /// Получить предыдущий ГРЗ по операции изменения ГРЗ
        ///</summary>
        public string GetPreGrz(CarOperation parentOperation)
        {
            // Operations are compared with the parent's GrzIssueDate, not its OperationDate, and
            // the comparison is strict, so an operation dated exactly at the issue date is not
            // used.
            var operation = DbSet.Where(x => x.Car_Id == parentOperation.Car_Id && x.OperationDate < parentOperation.GrzIssueDate
                && !String.IsNullOrEmpty(x.GrzSerie)).OrderByDescending(x => x.OperationDate).FirstOrDefault();

            if (operation != null)
            {
                return string.Format("{0} {1} {2}", operation.GrzNumber.HasValue ? operation.GrzNumber.ToString().PadLeft(4, '0') : string.Empty,
                operation.GrzSerie, operation.GrzCode);
            }
            else
            {
                // SingleOrDefault returns null for a missing car, and that case returns null
                // rather than an empty string.
                var car = _unitOfWork.DbSet<Car>().Where(x => x.Id == parentOperation.Car_Id).SingleOrDefault();
                if (car != null)
                {
                    return car.DiscardGRZ;
                }
                else
                {
                    return null;
                }
            }
        }

    }
}
