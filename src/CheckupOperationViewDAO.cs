/*
 * Reads checkup operations from the vwCheckupOperation view to build a car's checkup history. It
 * finds the latest checkup before a date together with its certificate and act, picks the newest
 * checkup document for an EPGU statement, and deletes operations. GetLastCheckup calls
 * GetByCarIdOrGRZ with no date bounds and then loads special documents for the row it picks.
 * Deletion first removes the GIS GMP charge reference, then commits through the DAO for
 * temp-registered or registered cars.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.DAL.Registration.Checkup.Interface;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    public class CheckupOperationViewDAO : AbstractRegisterDAO<CheckupOperationView>, ICheckupOperationViewDAO
    {
        public CheckupOperationViewDAO(UnitOfWorkBase context)
            : base(context) { }

        protected override string registerName
        {
            get { return Platform.Core.Data.Consts.LogReportConsts.RegisterCheckup; }
        }

        protected override string viewName
        {
            get { return "vwCheckupOperation"; }
        }

        protected override string orderBy
        {
            get { return "OperationDate"; }
        }

        public void DeleteAndCommitByType(CheckupOperationView entity)
        {
            (new OperationDAO(this._unitOfWork)).DeleteGISGMPChargeReference(entity.Id);

            if (entity.IsTempRegistration)
            {
                var checkupTempRegistrationDAO = new CheckupTempRegistrationCarOperationDAO(_unitOfWork);
                checkupTempRegistrationDAO.DeleteAndCommit(entity.Id);
            }
            else
            {
                var checkupRegisteredCarDAO = new CheckupRegisteredCarOperationDAO(_unitOfWork);
                checkupRegisteredCarDAO.DeleteAndCommit(entity.Id);
            }

        }

        /// <summary>
        /// A row matches in one of three ways. It can have the same Car_Id and date from
        /// registrationDate on. It can have no car link, the same grz, and a date inside the
        /// registration window. It can have no grz and the same work number and person number,
        /// dated before deregistration. A null date turns its bound off through ISNULL or IS NULL.
        /// </summary>
        public List<CheckupOperationView> GetByCarIdOrGRZ(long Car_Id, string grz, string workNumber, long? personNumber, DateTime? registrationDate, DateTime? deregistrationDate)
        {
            // Only the start bound is moved to the start of the day. deregistrationDate is used
            // exactly as given, as an exclusive upper bound.
            registrationDate = registrationDate.StartOfDay();
            return _unitOfWork.ExecuteQuery<CheckupOperationView>(
                    @"SELECT Id, Operation_Id, OperationType_Id, Inspectorate_Id, SpecialDocumentSerie, SpecialDocumentNumber, ActSerieNumber, OperationDate, NextCheckupDate, Note, Car_Id,IsCheckupForOtherInsp, IsTempRegistration, SpecialMarks, ResultName,CheckupResultId,InspectorName, CheckupPerformedInspectorName,InspectorateCode,TempRegistration_Id,NumberOfAct, CarOperation_Id, WorkNumber
                FROM " + viewName + " WHERE ((Car_Id IS NOT NULL AND Car_Id = @p0) AND OperationDate >= ISNULL(@p4, OperationDate)) " +
                          @"OR ((Car_Id IS NULL AND grz = @p1) AND OperationDate >= ISNULL(@p4, OperationDate) AND (@p5 IS NULL OR OperationDate < @p5)) " +
                          @"OR ((Grz IS NULL AND WorkNumber = @p2 AND PersonNumber = @p3) AND (@p5 IS NULL OR OperationDate < @p5)) " +@"ORDER BY " + orderBy,
                    new object[] { Car_Id, grz, workNumber, personNumber, registrationDate, deregistrationDate })
                .ToList();
        }

        public CheckupOperationView GetLastCheckup(long carId, string grz, string workNumber, long? personNumber, DateTime? operationDate)
        {
            // Searches the full history without bounds and takes the latest operation dated
            // strictly before operationDate. If operationDate is null, no comparison is true and
            // null is returned.
            var res = GetByCarIdOrGRZ(carId, grz, workNumber, personNumber, null, null).OrderBy(x => x.OperationDate).Where(x => x.OperationDate < operationDate).LastOrDefault();
            if (res != null)
            {
                var docs = new OperationSpecialDocumentDAO(this._unitOfWork).GetByOperationId(res.Id);
                // The certificate is the first document of the Checkup type. The act is the first
                // document of either the ActCheckup or the CertificatePartTimeWorker type.
                res.LastCertificate = docs.FirstOrDefault(x => x.SpecialDocumentType_Id == Platform.Core.Data.Consts.PlatformSpecialDocumentTypeConsts.Checkup);
                res.LastAct = docs.FirstOrDefault(x => x.SpecialDocumentType_Id == Platform.Core.Data.Consts.PlatformSpecialDocumentTypeConsts.ActCheckup || x.SpecialDocumentType_Id == Platform.Core.Data.Consts.PlatformSpecialDocumentTypeConsts.CertificatePartTimeWorker);
            }
            return res;
        }

        public CheckupOperationView GetEPGUCheckupDocument(string pguId, long id)
        {
            // Links the statement's operations to checkup rows for the car whose grz matches the
            // EPGU checkup car record with the given id.
            var allListDocuments = _unitOfWork.ExecuteQuery<CheckupOperationView>(
                @"SELECT co.SpecialDocumentSerie, co.SpecialDocumentNumber, co.ActSerieNumber, co.OperationDate
	                FROM EPGUCheckupCarSet cc
		                JOIN CarSet c ON c.Grz = cc.Grz
		                JOIN OperationSet o ON o.EPGUStatement_Id = {0}
		                JOIN " + viewName + @" co ON c.Id = co.Car_Id AND co.Id = o.Id
	                WHERE cc.Id = {1}", pguId, id).ToList();
            if (allListDocuments.Count > 0)
            {
                // Scans the rows and keeps the index of the latest OperationDate. Only a strictly
                // later date replaces the current one, so ties keep the earlier index. For
                // example, dates 1 May, 3 May and 3 May give index 1.
                int max = 0;
                for (int i = 1; i < allListDocuments.Count; i++)
                {
                    if (System.DateTime.Compare(Convert.ToDateTime(allListDocuments.ElementAt(max).OperationDate), Convert.ToDateTime(allListDocuments.ElementAt(i).OperationDate)) < 0)
                        max = i;
                }
                return allListDocuments.ElementAt(max);
            }
            // When nothing matches, an empty view is returned instead of null.
            return new CheckupOperationView();
        }
    }
}
