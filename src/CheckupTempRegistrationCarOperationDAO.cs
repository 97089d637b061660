/*
 * Reads and writes checkup operations filed against a temporary registration. All the helper DAOs
 * here share one unit of work. Queries either return checkups with their inspector, result and
 * document graph eagerly included, or only load related rows into that shared unit of work without
 * returning them. Saving first copies the series and number of the attached checkup document onto
 * each operation, then defers to the base operation save. The single-item save also issues a
 * follow-up update on the saved row.
 */
namespace IS.DaldeNia.DAL.Registration
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using IS.DaldeNia.Core.Data;
    using IS.DaldeNia.DAL.Operation;
    using IS.DaldeNia.Platform.Core.Data;
    using IS.DaldeNia.Platform.Core.Data.Consts;
    using IS.DaldeNia.Platform.DAL.Common;

    public class CheckupTempRegistrationCarOperationDAO : AbstractOperationDAO<CheckupTempRegistrationCarOperation>, ICheckupTempRegistrationCarOperationDAO
    {
        public CheckupTempRegistrationCarOperationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public override CheckupTempRegistrationCarOperation GetById(long id)
        {
            // Single throws unless exactly one operation has this id, so a missing id ends in an
            // exception rather than null.
            var result = DbSet.Include(x => x.OperationType).Include(x => x.CheckupResult).Include(x => x.Inspector).Single(x => x.Id == id);
            
            //PaymentDocument
            var operationSpecialDocumentDAO = new OperationSpecialDocumentDAO(_unitOfWork);
            // The Load results below are not returned; they only bring the operation's documents
            // and paid actions into the shared unit of work.
            operationSpecialDocumentDAO.Load(id);

            var paidActionDAO = new PaidActionDAO(_unitOfWork);
            paidActionDAO.Load(id);

            return result;
        }

        public List<CheckupTempRegistrationCarOperation> Get(long tempRegistrationOperationId)
        {
            // Matches on the owning temporary registration, not on the checkup's own id, and
            // returns every checkup for it.
            return
                DbSet
                    .Where(x => x.TempRegistrationOperation.Id == tempRegistrationOperationId)
                    .Include(x => x.CheckupResult)
                    .Include(x => x.Inspector)
                    .Include(x => x.OperationSpecialDocument.Select(y => y.SpecialDocument.SpecialDocumentBlock))
                    .ToList();
        }

        public CheckupTempRegistrationCarOperation GetLast(long tempRegistrationOperationId)
        {
            // Returns the latest checkup by OperationDate, or null when the registration has none.
            return
                DbSet
                    .Where(x => x.TempRegistrationOperation.Id == tempRegistrationOperationId)
                    .OrderByDescending(x => x.OperationDate)
                    .Include(x => x.CheckupResult)
                    .Include(x => x.Inspector)
                    .Include(x => x.OperationSpecialDocument.Select(y => y.SpecialDocument.SpecialDocumentBlock))
                    .FirstOrDefault();
        }
        
        public void Load(long operation_Id)
        {
            DbSet.Where(x => x.Id == operation_Id)
                .Include(x => x.OperationType)
                .Include(x => x.CheckupResult)
                .Include(x => x.Inspector)
                .Include(x => x.PaidAction)
                .Load();
        }

        public void LoadForTempRegistration(long operation_Id)
        {
            // Loads only the first matching checkup, and fetches its documents only when one
            // exists.
            var checkup = DbSet.Where(x => x.TempRegistrationOperation_Id == operation_Id)
                .Include(x => x.OperationType)
                .Include(x => x.CheckupResult)
                .Include(x => x.Inspector)
                .Include(x => x.PaidAction)
                .FirstOrDefault();

            if (checkup != null)
            {
                var operationSpecialDocumentDAO = new OperationSpecialDocumentDAO(_unitOfWork);
                operationSpecialDocumentDAO.Load(checkup.Id);
            }
        }
        
        public override void Save(CheckupTempRegistrationCarOperation operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            // When the foreign key is unset, the type id falls back to the SpecialDocumentType
            // navigation, so documents attached only by reference still match.
            var permittingDocument = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id ?? x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Checkup).FirstOrDefault();

            if (permittingDocument != null)
            {
                operation.CheckupSerie = permittingDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.CheckupNumber = permittingDocument.SpecialDocument.Number;
            }
            else
            {
                // Clearing the values keeps an earlier series and number from surviving after the
                // checkup document is removed.
                operation.CheckupSerie = null;
                operation.CheckupNumber = null;
            }

            base.Save(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, isTrackerEnabled);

            // Runs only when the base save left a positive id. The statement sets Id to itself, so
            // no column value changes, but the row still receives an update.
            if (operation.Id > 0)
                _unitOfWork.ExecuteCommand("UPDATE OperationSet_CheckupTempRegistrationCarOperation SET Id = Id WHERE Id = {0}", operation.Id);
        }

        public override void Save(List<CheckupTempRegistrationCarOperation> operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id)
        {
            // Applies the same series and number copy as the single save to each item before the
            // batch save; no follow-up update is issued here.
            foreach (var item in operation)
            {
                var permittingDocument = item.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id ?? x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Checkup).FirstOrDefault();

                if (permittingDocument != null)
                {
                    item.CheckupSerie = permittingDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                    item.CheckupNumber = permittingDocument.SpecialDocument.Number;
                }
                else
                {
                    item.CheckupSerie = null;
                    item.CheckupNumber = null;
                }
            }

            base.Save(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id);
        }

        public string GetCheckupResultNote(long id)
        {
            // The id is a temporary registration operation id. With no ordering, the query does
            // not fix which checkup's note comes back when several exist, and it returns null when
            // none exist.
            return DbSet.Where(x => x.TempRegistrationOperation_Id == id).Select(x => x.CheckupResultNote).FirstOrDefault();
        }

        public string GetCheckupNumberOfAct(long id)
        {
            return DbSet.Where(x => x.TempRegistrationOperation_Id == id).Select(x => x.NumberOfAct).FirstOrDefault();            
        }


        public CheckupTempRegistrationCarOperation GetLastCheckupForCar(long operationId)
        {
            // Sorting happens in memory after ToList. With equal OperationDate values, the stable
            // OrderBy makes LastOrDefault pick the last of them in fetched order.
            var operation = DbSetView.Where(x => x.TempRegistrationOperation_Id == operationId).ToList().OrderBy(x => x.OperationDate).LastOrDefault();
            if (operation != null)
            {
                var operationSpecialDocumentDao = new OperationSpecialDocumentDAO(_unitOfWork);
                List<OperationSpecialDocument> docs = operationSpecialDocumentDao.GetByOperationId(operation.Id);
                // Matches only on SpecialDocumentType_Id, without the navigation fallback used in
                // Save. The act may be of either of two document types.
                operation.LastCertificate = docs.FirstOrDefault(x => x.SpecialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Checkup);
                operation.LastAct = docs.FirstOrDefault(x => x.SpecialDocumentType_Id == PlatformSpecialDocumentTypeConsts.ActCheckup || x.SpecialDocumentType_Id == PlatformSpecialDocumentTypeConsts.CertificatePartTimeWorker);
            }

            return operation;
        }
    }
}
