using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Common.Delegates;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
    /// <summary>
    /// Base DAO of an operation: the save pipeline (inspector, person, payment and charge links,
    /// one commit) and the removal of the links that keep an operation from being deleted.
    /// </summary>
    public abstract class AbstractOperationDAO<T> : AbstractDAO<T> where T : class
    {
        protected AbstractOperationDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Saves and commits the operation; a new operation gets its Id. Validation and database
        /// errors come back in errorMessage, which is null on success.
        /// </summary>
        public virtual void Save(T operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber,
            long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            SaveWithDelegate(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, null, isTrackerEnabled);
        }

        /// <summary>
        /// Saves every operation of the list with the same arguments in one commit.
        /// </summary>
        public virtual void Save(List<T> operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id)
        {
            foreach (var item in operation)
                Prepare(item, inspector_Id, personNumber, paymentDocument_Id, null, null);
            errorMessage = Commit();
        }

        /// <summary>
        /// Save with action run inside it, after the operation is prepared and before the commit.
        /// </summary>
        protected void SaveWithDelegate(T operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber,
            long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, BeforeSaveDelegate action, bool isTrackerEnabled)
        {
            Prepare(operation, inspector_Id, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id);
            if (action != null)
                action();
            errorMessage = Commit();
        }

        /// <summary>
        /// Removes the links of the operation to its GIS GMP charges; they are stored with the next save.
        /// </summary>
        public void DeleteGISGMPChargeReference(long operationId)
        {
            var references = _unitOfWork.DbSet<GISGMPChargeReference>();
            references.RemoveRange(references.Where(x => x.Operation_Id == operationId).ToList());
        }

        public virtual void DeleteAndCommit(T entity)
        {
            DbSet.Remove(entity);
            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// The next free car number: one more than the highest number given.
        /// </summary>
        protected long GetCarNumber()
        {
            return (_unitOfWork.DbSet<Car>().Max(x => x.Number) ?? 0) + 1;
        }

        private void Prepare(T entity, long inspector_Id, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id)
        {
            var operation = (Registration.Operation)(object)entity;
            if (operation.Id == 0)
            {
                operation.Inspector_Id = inspector_Id;
                DbSet.Add(entity);
            }
            // The current row of the person with this number.
            var person = _unitOfWork.DbSet<Person>().Where(x => x.Number == personNumber)
                .OrderByDescending(x => x.IsActive).ThenByDescending(x => x.Version).FirstOrDefault();
            if (person != null)
                operation.Person_Id = person.Id;
            if (paymentDocument_Id.HasValue && !operation.PaidAction.Any(x => x.PaymentDocument_Id == paymentDocument_Id))
                operation.PaidAction.Add(new PaidAction { PaymentDocument_Id = paymentDocument_Id });
            if (charge_Id == oldCharge_Id)
                return;
            var references = _unitOfWork.DbSet<GISGMPChargeReference>();
            if (oldCharge_Id.HasValue && operation.Id > 0)
                references.RemoveRange(references.Where(x => x.Operation_Id == operation.Id && x.Charge_Id == oldCharge_Id).ToList());
            if (charge_Id.HasValue)
                references.Add(new GISGMPChargeReference { Operation = operation, Charge_Id = charge_Id.Value });
        }

        private string Commit()
        {
            try
            {
                _unitOfWork.SaveChanges();
                return null;
            }
            catch (DbEntityValidationException e)
            {
                return String.Join(Environment.NewLine, e.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage));
            }
            catch (DbUpdateException e)
            {
                return ExceptionHelper.GetFullMessage(e);
            }
        }
    }
}
