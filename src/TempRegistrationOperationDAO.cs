/*
 * Data access for temporary registration operations, built on the shared operation DAO. It chooses
 * which related entities each read eagerly loads, blocks deletion when technical inspections are
 * attached, and copies the single inspection's document series and number before saving. Reads by
 * id or by EPGU statement id use the DbSetView includes, then call Load on PaidActionDAO and
 * CheckupTempRegistrationCarOperationDAO, both built on the same unit of work. Save runs the base
 * save, then the checkup save, then one SaveChanges. A raw SQL lookup finds an operation by plate
 * or work number within an EPGU statement.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.DAL.EPGU;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Registration
{
    public class TempRegistrationOperationDAO:AbstractOperationDAO<TempRegistrationOperation>, ITempRegistrationOperationDAO
    {
        public TempRegistrationOperationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Shared include set used by GetById and GetByEPGUStatementId; the print, reregistration,
        /// person and delete queries build their own include lists from DbSet instead.
        /// </summary>
        protected override IQueryable<TempRegistrationOperation> DbSetView
        {
            get
            {
                return DbSet
                    .Include(x => x.TempRegistrationLeasing)
                    .Include(x => x.TempRegistrationOwner)
                    .Include(x => x.PaidAction)
                    .Include(x => x.Inspector)
                    .Include(x => x.Category)
                    ;
            }
        }

        /// <summary>
        /// Single throws when no row, or more than one row, has this id. The checkup and special
        /// document graph is included only here, on top of DbSetView.
        /// </summary>
        public override TempRegistrationOperation GetById(long id)
        {
            var temp = DbSetView
                .Include(x => x.CheckupTempRegistrationOperation.Select(y => y.OperationSpecialDocument.Select(z => z.SpecialDocument.SpecialDocumentBlock)))
                .Include(x => x.CheckupTempRegistrationOperation.Select(y => y.OperationSpecialDocument.Select(z => z.SpecialDocumentType)))
                .Include(x => x.OperationSpecialDocument)
                .Single(x => x.Id == id);
            // Both helper DAOs share _unitOfWork and receive the operation id; nothing from these
            // calls is returned directly.
            new PaidActionDAO(_unitOfWork).Load(id);
            new CheckupTempRegistrationCarOperationDAO(_unitOfWork).LoadForTempRegistration(id);
            return temp;
        }

        public TempRegistrationOperation GetByIdForPrint(long id)
        {
            return DbSet
                .Include(x => x.TempRegistrationLeasing)
                .Include(x => x.TempRegistrationOwner)
                .Include(x => x.PaidAction)
                .Include(x => x.Inspector)
                .Single(x => x.Id == id)
                ;
        }

        public TempRegistrationOperation GetByIdForReregistration(long id)
        {
            return DbSet
                .Include(x => x.TempRegistrationLeasing)
                .Include(x => x.TempRegistrationOwner)
                .Include(x => x.InsuranceCompany)
                .Single(x => x.Id == id);
        }

        public TempRegistrationOperation GetByEPGUStatementId(string EPGUStatement_Id)
        {
            // Unlike GetById, this adds no checkup or special document includes and calls Load
            // rather than LoadForTempRegistration on the checkup DAO. Single throws if the
            // statement id matches zero or several operations.
            var oper = DbSetView.Single(x => x.EPGUStatement_Id == EPGUStatement_Id);
            new PaidActionDAO(_unitOfWork).Load(oper.Id);
            new CheckupTempRegistrationCarOperationDAO(_unitOfWork).Load(oper.Id);
            return oper;
        }

        public List<TempRegistrationOperation> TempRegistrationOperationsByPersonId(long person_Id)
        {
            return DbSet
                .Include(x => x.TempRegistrationLeasing)
                .Include(x => x.TempRegistrationOwner)
                .Include(x => x.PaidAction)
                .Include(x => x.Inspector)
                .Where(x => x.Person_Id == person_Id)
                .ToList();
        }

        /// <summary>
        /// Only the leasing relation is loaded before Remove, and no SaveChanges is called, so the
        /// removal stays pending until the caller commits.
        /// </summary>
        public override void Delete(long id)
        {
            var temp = DbSet
                .Include(x => x.TempRegistrationLeasing)
                .Single(x => x.Id == id);
            DbSet.Remove(temp);
        }
        /// <summary>
        /// Удаление операции ТР
        /// </summary>
        /// <param name="id">Ид операции ТР</param>
        public override void DeleteAndCommit(long id)
        {
            // Any attached inspection blocks deletion: one checkup row gives Count 1 and throws
            // before the charge reference or the operation is touched.
            if (new CheckupTempRegistrationCarOperationDAO(_unitOfWork).Get(id).Count > 0)
            {
                throw new ApplicationException("Запрещено удалять операцию временной регистрации, содержащую тех.осмотры.");
            }
            // Удалить UIP
            DeleteGISGMPChargeReference(id);
            base.DeleteAndCommit(id);
        }

        /// <summary>
        /// Tolerates exactly one inspection. With one, the checkup's charge reference is removed by
        /// checkup.Id and the checkup is deleted before the operation. With none, only
        /// base.DeleteAndCommit runs and DeleteGISGMPChargeReference is not called. Two or more
        /// throw.
        /// </summary>
        public void DeleteAndCommitForOtherInsp(long id)
        {
            var checkups = new CheckupTempRegistrationCarOperationDAO(_unitOfWork).Get(id);
            if (checkups.Count > 1)
            {
                throw new ApplicationException("Запрещено удалять операцию временной регистрации, содержащую тех.осмотры.");
            }
            else if (checkups.Count ==1) // если регистрация с точкой записи с тех.осмотром
            {
                var checkup = checkups.Single();
                var ch = new CheckupTempRegistrationCarOperationDAO(_unitOfWork);
                // Удалить UIP
                DeleteGISGMPChargeReference(checkup.Id);
                // сама операция
                ch.DeleteAndCommit(checkup);
            }
            base.DeleteAndCommit(id);
        }


        public long GetMarkGroupIdOnOperationId (long id)
        {
            // Single throws if the id matches no row, and the cast to long throws if MarkGroup_Id
            // is null.
            return (long)DbSet.Where(x => x.Id == id).Select(x => x.MarkGroup_Id).Single();
        }

        public override void Save(TempRegistrationOperation operation, long inspector_Id,  bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            // When the operation is a checkup with exactly one checkup record, CheckupSerie and
            // CheckupNumber are taken from its first special document whose type is Checkup. The
            // type id is read from SpecialDocumentType_Id or, when that is null, from the loaded
            // SpecialDocumentType. If no such document exists, both fields are cleared.
            if (operation.IsCheckup && operation.CheckupTempRegistrationOperation.Count == 1)
            {
                var specialDocument = operation.CheckupTempRegistrationOperation
                    .Single().OperationSpecialDocument
                    .Where(x => (x.SpecialDocumentType_Id != null ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Checkup)
                    .FirstOrDefault();
                if (specialDocument != null)
                {
                    operation.CheckupTempRegistrationOperation.Single().CheckupSerie = specialDocument.SpecialDocument.SpecialDocumentBlock.Serie;
                    operation.CheckupTempRegistrationOperation.Single().CheckupNumber = specialDocument.SpecialDocument.Number;
                }
                else
                {
                    operation.CheckupTempRegistrationOperation.Single().CheckupSerie = null;
                    operation.CheckupTempRegistrationOperation.Single().CheckupNumber = null;
                }
            }
            base.Save(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, isTrackerEnabled);
            // The checkup is saved through its own DAO with the same arguments. This call
            // reassigns errorMessage, so the caller sees only the checkup save's message.
            if (operation.CheckupTempRegistrationOperation != null && operation.CheckupTempRegistrationOperation.Count == 1) 
            {
                new CheckupTempRegistrationCarOperationDAO(_unitOfWork).Save(operation.CheckupTempRegistrationOperation.First(), inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, isTrackerEnabled);
            }
            // One commit covers both the base save and the checkup save.
            _unitOfWork.SaveChanges();
        }
        /// <summary>
        /// Parameter order must match the placeholders: {0} grz, {1} grzFromOperation, {2}
        /// workNumber, {3} pguId. Plates are compared with spaces stripped on both sides, so "A 123
        /// BC" matches "A123BC". Either plate, or an equal WorkNumber, is accepted, but only within
        /// operations whose EPGUStatement_Id equals pguId.
        /// </summary>
        public string GetQueryByPguIdAndGrz(string grz, string grzFromOperation, string workNumber, string pguId, out object[] parameters)
        {
            parameters = new object[] { grz, grzFromOperation, workNumber, pguId };
            return @"SELECT tempop.Id FROM OperationSet_TempRegistrationOperation tempop JOIN OperationSet oper ON oper.Id = tempop.Id WHERE (((Replace({0},' ','')=Replace(tempop.GRZNumber,' ',''))OR(Replace({1},' ','')=Replace(tempop.GRZNumber,' ',''))) OR(tempop.WorkNumber = {2})) AND oper.EPGUStatement_Id = {3}";
        }

        public long? GetByPguIdAndGrz(string grz, string grzFromOperation, string workNumber, string pguId)
        {
            object[] parameters;
            var query = GetQueryByPguIdAndGrz(grz, grzFromOperation, workNumber, pguId, out parameters);
            // Returns null when nothing matches; when several match, the query has no ORDER BY, so
            // the row taken is not defined.
            return _unitOfWork.ExecuteQuery<long?>(query, parameters).FirstOrDefault();
        }
    }
}
