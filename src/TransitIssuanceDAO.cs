/*
 * Data access for TransitIssuance operations, built on AbstractOperationDAO. Reads eager-load the
 * mark, the origin factory and the inspector's inspectorate. They then call
 * OperationSpecialDocumentDAO and PaidActionDAO Load for the same id on the shared unit of work.
 * Save copies the serie, number and code of the attached transit special document onto the
 * operation before the base save. DeleteAndCommit may first issue an update on the car row of a
 * car deregistered on the same day with a matching PSM, then deletes through the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Registration.Transit.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Operation;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// DAO для транзитных номеров
    /// </summary>
    public class TransitIssuanceDAO : AbstractOperationDAO<TransitIssuance>, ITransitIssuanceDAO
    {
        public TransitIssuanceDAO(UnitOfWorkBase context) : base(context)
        {

        }

        #region Методы

        /// <summary>
        /// Получение операции по ID
        /// </summary>
        /// <param name="id">ID операции</param>
        /// <returns>Транзитный номер</returns>
        public override TransitIssuance GetById(long id)
        {
            // Single throws when no operation or more than one has this id, so callers must pass
            // an existing id.
            TransitIssuance result = this.DbSet.Include(x => x.MarkOriginFactory.Mark)
                                               .Include(x => x.MarkOriginFactory.OriginFactory)
                                               .Include(x => x.Inspector.Inspectorate).Single(x => x.Id == id);

            // Their return values are not used; these calls run on the same unit of work after the
            // main query.
            new OperationSpecialDocumentDAO(_unitOfWork).Load(id);
            new PaidActionDAO(_unitOfWork).Load(id);
            return result;
        }

        public TransitIssuance GetByEPGUStatementId(string pguid)
        {
            TransitIssuance result = this.DbSet.Include(x => x.MarkOriginFactory.Mark)
                                               .Include(x => x.MarkOriginFactory.OriginFactory)
                                               .Include(x => x.Inspector.Inspectorate).FirstOrDefault(x => x.EPGUStatement_Id == pguid);
            // FirstOrDefault gives null for an unknown statement id, and the Load calls run only
            // when a record is found.
            if (result != null)
            {
                new OperationSpecialDocumentDAO(_unitOfWork).Load(result.Id);
                new PaidActionDAO(_unitOfWork).Load(result.Id);
            }
            return result;
        }


        public override void Save(TransitIssuance operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            // Takes the first document of the Transit type. It uses the foreign key
            // SpecialDocumentType_Id when it is set, otherwise the Id of the loaded
            // SpecialDocumentType.
            OperationSpecialDocument transitDocument = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id ?? x.SpecialDocumentType.Id) == Platform.Core.Data.Consts.PlatformSpecialDocumentTypeConsts.Transit).FirstOrDefault();

            if (transitDocument != null)
            {
                operation.TransitSerie = transitDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.TransitNumber = transitDocument.SpecialDocument.Number;
                operation.TransitCode = transitDocument.SpecialDocument.SpecialDocumentBlock.InternalSubtype.Code;
            }
            else
            {
                // Without a transit document, all three fields are cleared, so an edited operation
                // does not keep values from a document that was removed.
                operation.TransitSerie = null;
                operation.TransitNumber = null;
                operation.TransitCode = null;
            }

            // Runs after the fields are filled so that they are saved together with the operation.
            base.Save(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, isTrackerEnabled);
        }

        public override void DeleteAndCommit(long id)
        {
            TransitIssuance current = GetById(id);

            // The PSM match runs only when both the serie and the number are present.
            if (!String.IsNullOrEmpty(current.PsmSerie) && current.PsmNumber != null)
            {
                // The number is zero-padded to six digits, so serie AB with number 1234 gives "AB
                // 001234".
                string psm = String.Format("{0} {1}", current.PsmSerie, (current.PsmNumber.HasValue ? current.PsmNumber.Value.ToString().PadLeft(6, '0') : ""));
                List<CarView> cars = new CarViewDAO(_unitOfWork).GetListByPsm(psm);

                CarDeregistrationOperationDAO derOperDAO = new CarDeregistrationOperationDAO(_unitOfWork);

                foreach (CarView carView in cars)
                {
                    CarDeregistrationOperation deregistration = derOperDAO.GetByCarId(carView.Car_Id.Value);
                    if (deregistration == null)
                        continue;

                    // Only the calendar day is compared and the time of day is ignored. Car_Id and
                    // both OperationDate values must be non-null, or Value throws.
                    if (deregistration.OperationDate.Value.Year == current.OperationDate.Value.Year
                        && deregistration.OperationDate.Value.Month == current.OperationDate.Value.Month
                        && deregistration.OperationDate.Value.Day == current.OperationDate.Value.Day)
                    {
                        // Sets Number to itself, so no data changes but the row is still updated.
                        // The break limits this to the first car with a same-day deregistration.
                        _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Id = {0}", carView.Car_Id.Value);
                        break;
                    }
                }
            }

            // Runs whether or not any car matched.
            base.DeleteAndCommit(id);
        }

        /// <summary>
        /// Метод получения выданных транзитных номеров для данной снятой операции
        /// </summary>
        /// <param name="id">ID снятой операции по регистрации ТС</param>
        public TransitIssuance GetByCarDeregistrationId(long id)
        {
            // Returns the latest issuance by OperationDate for that deregistration, or null if
            // none exists.
            return this.DbSet.OrderByDescending(x => x.OperationDate).FirstOrDefault(x => x.CarDeregistrationOperation_Id == id);
        }
        #endregion
    }
}
