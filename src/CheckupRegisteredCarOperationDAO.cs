/*
 * Reads and writes checkup operations on registered cars through Entity Framework and raw SQL on a
 * shared unit of work. Readers eager-load related entities, and the single-record readers also
 * call Load with the operation id on other DAOs built on the same unit of work. Both Save
 * overloads fill the checkup series and number from the attached checkup document before handing
 * off to the base save. Deletion updates the car row, removes charge references and commits. Some
 * lookups are split into a method that builds SQL with its parameter array and a method that runs
 * it.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Registration.Checkup.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;


namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// DAO сущности: CheckupRegisteredCarOperation
    /// </summary>
    public class CheckupRegisteredCarOperationDAO :
        AbstractOperationDAO<CheckupRegisteredCarOperation>, ICheckupRegisteredCarOperationDAO
    {

        public CheckupRegisteredCarOperationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <exception cref="System.InvalidOperationException">Последовательность не содержит элементов.</exception>
        public override CheckupRegisteredCarOperation GetById(long id)
        {
            // Single throws when no operation has this id, and also when more than one does.
            var co = this.DbSet
                .Include(x => x.OperationSpecialDocument.Select(y => y.SpecialDocument.SpecialDocumentBlock.Subtype))
                    .Include(x => x.CarOperation)
                    .Include(x => x.OperationType)
                    .Include(x => x.CheckupResult)
                    .Include(x => x.Inspector)
                    .Single(x => x.Id == id);

            // The Load results are not kept, so any effect reaches the caller only through the
            // shared unit of work.
            new OperationSpecialDocumentDAO(this._unitOfWork).Load(id);
            new PaidActionDAO(this._unitOfWork).Load(id);
            new SubmittedDocumentDAO(this._unitOfWork).Load(id);

            return co;
        }

        public CheckupRegisteredCarOperation GetByEPGUStatementId(string EPGUStatement_Id)
        {
            // SingleOrDefault returns null when no operation has this statement id, but throws if
            // several do.
            var result = this.DbSet
                .Include(x => x.OperationType)
                .Include(x => x.CheckupResult)
                .Include(x => x.Inspector)
                .SingleOrDefault(x => x.EPGUStatement_Id == EPGUStatement_Id);

            // The related loads run only for a found operation, because result.Id would fail on
            // null.
            if (result != null)
            {
                new OperationSpecialDocumentDAO(this._unitOfWork).Load(result.Id);
                new PaidActionDAO(this._unitOfWork).Load(result.Id);
            }
            return result;
        }

        public List<CheckupRegisteredCarOperation> Get(long car_Id)
        {
            // No ordering is applied, so the list follows the order the database returns.
            return this.DbSet
                .Where(x => x.CarOperation.Car.Id == car_Id)
                .Include(x => x.OperationSpecialDocument.Select(y => y.SpecialDocument.SpecialDocumentBlock))
                .Include(x => x.CheckupResult)
                .Include(x => x.Inspector)
                .ToList();
        }
        public CheckupRegisteredCarOperation GetLastCheckupByCar_Id(long car_Id)
        {
            // Sorting by OperationDate in descending order puts the newest checkup first; with no
            // checkups for the car the result is null.
            return this.DbSet
                .Where(x => x.CarOperation.Car.Id == car_Id)
                .Include(x => x.OperationSpecialDocument.Select(y => y.SpecialDocument.SpecialDocumentBlock.Subtype))
                .Include(x => x.CarOperation)
                .OrderByDescending(x => x.OperationDate)
                .FirstOrDefault();

        }


        /// <summary>
        /// The series and number are refreshed from the attached documents on every save, so
        /// removing the checkup document clears them.
        /// </summary>
        public override void Save(CheckupRegisteredCarOperation operation, long inspector_Id, bool isEdit, out string errorMessage,
            long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            //серия и номер берутся из документа осмотра
            OperationSpecialDocument od = operation.OperationSpecialDocument
                .Where(x => (x.SpecialDocumentType_Id.HasValue == true ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Checkup)
                .FirstOrDefault();

            // A document counts as the checkup document when its type foreign key is set and
            // equals Checkup, or, with no key, when its loaded SpecialDocumentType has that Id;
            // the first match wins.
            if (od != null)
            {
                operation.CheckupSerie = od.SpecialDocument.SpecialDocumentBlock.Serie;
                operation.CheckupNumber = od.SpecialDocument.Number;
            }
            else
            {
                operation.CheckupSerie = null;
                operation.CheckupNumber = null;
            }

            // Recorded before the base save, because that save may set the Id of a new operation
            // and make it look existing.
            bool isnew = operation.Id == 0;

            base.Save(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, isTrackerEnabled);

            // Setting Id to itself changes no data, but the database still records an update of
            // the row; this runs only for operations that already existed.
            if (!isnew && operation.Id > 0)
                this._unitOfWork.ExecuteCommand(@"UPDATE OperationSet_CheckupRegisteredCarOperation SET Id = Id WHERE Id = {0}", operation.Id);
        }

        public override void DeleteAndCommit(long id)
        {
            // First throws if the id is missing, so nothing is deleted in that case.
            var currentOperation = this.DbSet.Where(x => x.Id == id).First();

            long? carOperationId = currentOperation.CarOperation_Id;
            // The car id has to be found while the operation still exists, because the lookup
            // starts from its CarOperation_Id.
            if (carOperationId.HasValue)
            {
                var carOperationDAO = new CarOperationDAO(_unitOfWork);
                //Рассчитать Car_Id
                long carId = carOperationDAO.GetCarIdByCarOperationId(carOperationId.Value);
                //Update Car
                _unitOfWork.ExecuteCommand(@"UPDATE CarSet SET Number = Number WHERE Id = {0}", carId);
            }

            //Удалить историю о начислении платежей через биллинг
            this.DeleteGISGMPChargeReference(id);

            //Удалить операцию
            base.Delete(id);
            //Сохранить
            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Same series and number rule as the single save, but it does not run the follow-up no-op
        /// UPDATE and passes no charge ids to the base save.
        /// </summary>
        public override void Save(List<CheckupRegisteredCarOperation> operation, long inspector_Id, bool isEdit, out string errorMessage,
            long personNumber, long? paymentDocument_Id)
        {
            foreach (var item in operation)
            {
                //серия и номер берутся из документа осмотра
                OperationSpecialDocument od = item.OperationSpecialDocument
                    .Where(x => (x.SpecialDocumentType_Id.HasValue == true ? x.SpecialDocumentType_Id : x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Checkup)
                    .FirstOrDefault();
                if (od != null)
                {
                    item.CheckupSerie = od.SpecialDocument.SpecialDocumentBlock.Serie;
                    item.CheckupNumber = od.SpecialDocument.Number;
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
            // Returns null both when the operation is missing and when its note is empty in the
            // database.
            return this.DbSet
                .Where(x => x.Id == id)
                .Select(x => x.CheckupResultNote)
                .FirstOrDefault();
        }

        /// <summary>
        /// Получение максимального номера акта осмотра
        /// </summary>
        /// <param name="inspector_Id">ID ГИТ</param>
        /// <returns>Максимальный номер акта осмотра ТС</returns>
        public int? MaxNumberAct(long inspector_Id)
        {
            // Takes the largest act number across both checkup tables for this inspector. Only
            // values made entirely of digits count. For example, the acts "12", "7" and "A5" give
            // 12, and with no numeric acts ISNULL yields 0.
            return _unitOfWork.ExecuteQuery<int?>
                (@" SELECT ISNULL(MAX(t.Number),0) FROM 
( SELECT ISNULL(Max(CAST(c.NumberOfAct AS INT)),0) AS Number 
    FROM OperationSet_CheckupRegisteredCarOperation c JOIN OperationSet o ON o.Id = c.Id
    WHERE o.Inspector_Id = {0} AND ISNUMERIC(c.NumberOfAct) = 1 AND c.NumberOfAct NOT LIKE '%[^0-9]%'
 UNION ALL 
 SELECT ISNULL(Max(CAST(c.NumberOfAct AS INT)),0) AS Number 
  FROM OperationSet_CheckupTempRegistrationCarOperation c JOIN OperationSet o ON o.Id = c.Id
   WHERE o.Inspector_Id = {0} AND ISNUMERIC(c.NumberOfAct) = 1 AND c.NumberOfAct NOT LIKE '%[^0-9]%') t ", inspector_Id).FirstOrDefault();
        }

        public string GetQueryByPguIdAndGrz(string grz, string grzFromOperation, string workNumber, string pguId, out object[] parameters)
        {
            // The array order must match the placeholders: {0} and {1} are the two plate strings,
            // {2} the work number and {3} the statement id.
            parameters = new object[] { grz, grzFromOperation, workNumber, pguId };

            // Plates are compared with all spaces removed, so "A 123 BC" matches "A123BC". A row
            // matches on either plate or on the work number, and it must always belong to the
            // given statement id.
            string query =  @"SELECT checkup.Id 
                FROM OperationSet_CheckupRegisteredCarOperation checkup 
                JOIN OperationSet oper ON oper.Id = checkup.Id 
                JOIN OperationSet_CarOperation carop on carop.Id = checkup.CarOperation_Id 
                OUTER APPLY fnGetSpecialDocumentGrz(carop.Car_Id, carop.Id) grz 
                WHERE (((Replace(dbo.fnGetSpecialDocumentGrzString(grz.Serie, grz.Number, grz.Code),' ','')=Replace({0},' ',''))OR(Replace(dbo.fnGetSpecialDocumentGrzString(grz.Serie, grz.Number, grz.Code),' ','')=Replace({1},' ',''))) OR(carop.WorkNumber = {2})) and oper.EPGUStatement_Id = {3}";
            return query;

        }

        public long? GetByPguIdAndGrz(string grz, string grzFromOperation, string workNumber, string pguId)
        {
            object[] parameters;
            string query = GetQueryByPguIdAndGrz(grz, grzFromOperation, workNumber, pguId, out parameters);
            // Only the first matching id is returned, or null when none match.
            return _unitOfWork.ExecuteQuery<long?>(query, parameters).FirstOrDefault();
        }

        public string GetPersonNumberByPguIdQuery(string pguId, out object[] parameters)
        {
            // Both halves of the query use the same single parameter {0}.
            parameters = new object[] { pguId  };

            // UNION ALL keeps duplicates, so one person number can appear once for each matching
            // operation.
            string query = @"SELECT 
                  pers.Number
                  FROM OperationSet_CheckupRegisteredCarOperation checkup
                  JOIN vwPersonLight pers on pers.Id=checkup.Person_Id_Cache
                  WHERE checkup.EPGUStatement_Id_Cache = {0}
                  UNION ALL
                  SELECT pers.Number
                  FROM OperationSet_TempRegistrationOperation tempcheckup
                  JOIN vwPersonLight pers on pers.Id = tempcheckup.Person_Id_Cache
                  WHERE tempcheckup.EPGUStatement_Id_Cache = {0}";
            return query;
        }

        public List<long> GetPersonNumbersByPguId(string pguId)
        {

            object[] parameters;
            string query = GetPersonNumberByPguIdQuery(pguId, out parameters);
            return _unitOfWork.ExecuteQuery<long>(query, parameters).ToList();
        }
    }
}
