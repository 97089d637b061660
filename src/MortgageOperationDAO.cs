/*
 * Reads, saves and deletes mortgage operations. Each lookup eager-loads the operation with its
 * type, mortgagee, empowered identity document types, inspector with inspectorate, and removals,
 * then passes the operation id to the mortgaged car, special document and paid action DAOs on the
 * same unit of work. Save copies the serie and number of the mortgagee and depositor documents
 * onto the operation before the base save, and GetBySerieAndNumber searches those copied columns.
 * Both delete paths clear the charge reference before the base delete.
 */
using System;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Operation;

namespace IS.DaldeNia.DAL.Registration
{
    public class MortgageOperationDAO : AbstractOperationDAO<MortgageOperation>
    {
        public MortgageOperationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Single throws when no operation has this id, so unlike the other lookups this one never
        /// returns null.
        /// </summary>
        public override MortgageOperation GetById(long id)
        {
            var operation = DbSet.Include(x => x.OperationType).Include(x => x.Mortgagee).
                Include(x => x.MortgageeEmpoweredIdentityDocumentType).
                Include(x => x.DepositorEmpoweredIdentityDocumentType).
                Include(x => x.Inspector).Include(x => x.Inspector.Inspectorate).
                Include(x => x.MortgageRemoval).
                Single(x => x.Id == id);

            new MortgagedCarDAO(_unitOfWork).Load(id);
            new OperationSpecialDocumentDAO(_unitOfWork).Load(id);
            new PaidActionDAO(_unitOfWork).Load(id);
            return operation;
        }

        /// <summary>
        /// Returns null and skips the Load calls when no operation has the statement id;
        /// SingleOrDefault throws if two operations share it.
        /// </summary>
        public MortgageOperation GetByEPGUStatementId(string EPGUStatement_Id)
        {
            var operation = DbSet.Include(x => x.OperationType).Include(x => x.Mortgagee).
                Include(x => x.MortgageeEmpoweredIdentityDocumentType).
                Include(x => x.DepositorEmpoweredIdentityDocumentType).
                Include(x => x.Inspector).Include(x => x.Inspector.Inspectorate).
                Include(x => x.MortgageRemoval).
                SingleOrDefault(x => x.EPGUStatement_Id == EPGUStatement_Id);

            if (operation != null)
            {
                new MortgagedCarDAO(_unitOfWork).Load(operation.Id);
                new OperationSpecialDocumentDAO(_unitOfWork).Load(operation.Id);
                new PaidActionDAO(_unitOfWork).Load(operation.Id);
            }
            return operation;
        }

        /// <summary>
        /// Matches when either the depositor pair or the mortgagee pair equals serie and number,
        /// within the inspector's inspectorate. For example, serie "AB" and number 12 find an
        /// operation whose mortgagee document is AB 12 even if its depositor document differs.
        /// </summary>
        public MortgageOperation GetBySerieAndNumber(string serie, int number, long inspectorate_Id)
        {
            var operation = DbSet.Include(x => x.OperationType).Include(x => x.Mortgagee).
                Include(x => x.MortgageeEmpoweredIdentityDocumentType).
                Include(x => x.DepositorEmpoweredIdentityDocumentType).
                Include(x => x.Inspector).Include(x => x.Inspector.Inspectorate).
                Include(x => x.MortgageRemoval).
                SingleOrDefault(x => ((x.DepositorSerie == serie && x.DepositorNumber == number) || (x.MortgageeSerie == serie && x.MortgageeNumber == number)) &&
                                     (x.Inspector.Inspectorate_Id == inspectorate_Id));

            if (operation != null)
            {
                new MortgagedCarDAO(_unitOfWork).Load(operation.Id);
                new OperationSpecialDocumentDAO(_unitOfWork).Load(operation.Id);
                new PaidActionDAO(_unitOfWork).Load(operation.Id);
            }
            return operation;
        }

        /// <summary>
        /// Prefers the removal recorded by the current inspectorate and falls back to the first
        /// one. For example, with removals from inspectorates 5 and 7, Current.Inspectorate_Id 7
        /// returns the second and 9 returns the first; an empty collection gives null.
        /// </summary>
        public static MortgageRemoval GetCurrentRemoval(MortgageOperation item)
        {
            return item.MortgageRemoval.Where(x => x.Inspectorate_Id == Current.Inspectorate_Id).
               FirstOrDefault() ??
               item.MortgageRemoval.FirstOrDefault();
        }

        public override void Save(
            MortgageOperation operation,
            long inspector_Id,
            bool isEdit,
            out string errorMessage,
            long personNumber,
            long? paymentDocument_Id,
            long? charge_Id,
            long? oldCharge_Id,
            bool isTrackerEnabled = true)
        {

            // The purpose is read from the foreign key, or from the attached purpose entity while
            // the key is still null, so documents that are linked only by navigation also match.
            var mortgageeDoc = operation.OperationSpecialDocument.
                FirstOrDefault(x => (x.OperationSpecialDocumentPurpose_Id ?? x.OperationSpecialDocumentPurpose.Id) ==
                              OperationSpecialDocumentPurposeConsts.Mortgagee);
            if (mortgageeDoc != null)
            {
                operation.MortgageeSerie = mortgageeDoc.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.MortgageeNumber = mortgageeDoc.SpecialDocument.Number;
            }
            else
            {
                // Clearing the columns when no mortgagee document remains stops stale values from
                // matching in GetBySerieAndNumber.
                operation.MortgageeSerie = null;
                operation.MortgageeNumber = null;
            }

            var depositorDoc = operation.OperationSpecialDocument.
                FirstOrDefault(x => (x.OperationSpecialDocumentPurpose_Id ?? x.OperationSpecialDocumentPurpose.Id) == 
                                            OperationSpecialDocumentPurposeConsts.Person);
            if (depositorDoc != null)
            {
                operation.DepositorSerie = depositorDoc.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.DepositorNumber = depositorDoc.SpecialDocument.Number;
            }
            else
            {
                operation.DepositorSerie = null;
                operation.DepositorNumber = null;
            }
            base.Save(
                operation,
                inspector_Id,
                isEdit,
                out errorMessage,
                personNumber,
                paymentDocument_Id,
                charge_Id,
                oldCharge_Id,
                isTrackerEnabled);
        }

        public override void DeleteAndCommit(MortgageOperation operation)
        {
            DeleteAndCommit(operation.Id);
        }

        /// <summary>
        /// The charge reference is removed before the base delete commits; the entity overload
        /// routes here, so both paths do this.
        /// </summary>
        public override void DeleteAndCommit(long id)
        {
            DeleteGISGMPChargeReference(id);
            base.DeleteAndCommit(id);
        }

    }
}
