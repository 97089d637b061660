/*
 * Reads temporary registrations flagged as checkups from the vwTempRegistration view for a
 * register of checkups done by another inspectorate, and reads the latest matching checkup
 * operation from vwCheckupOperationTemp. Each query goes through the shared unit of work with
 * numbered placeholders for its parameter values. Results are ordered by StartDate, except the
 * single-row checkup lookups, which take the row with the newest OperationDate. Deletion goes to
 * TempRegistrationOperationDAO on the same unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CheckupOtherInspectorateViewDAO : AbstractRegisterDAO<TempRegistrationView>
    {
        public CheckupOtherInspectorateViewDAO(UnitOfWorkBase context)
            : base(context) { }

        protected string errorMassage
        {
            get { return "Ошибка получения данных по операции ТО для другой инспекции:"; }
        }

        protected override string registerName
        {
            get { return Platform.Core.Data.Consts.LogReportConsts.RegisterCheckupOtherInspectorate; }
        }

        protected override string viewName
        {
            get { return "vwTempRegistration"; }
        }

        protected override string orderBy
        {
            get { return "StartDate"; }
        }

        /// <summary>
        /// Builds TempRegistrationOperationDAO on this DAO's unit of work, so the delete and commit
        /// happen through that DAO rather than against the view.
        /// </summary>
        public override void  DeleteAndCommit(long id)
        {
            var dao = new TempRegistrationOperationDAO(_unitOfWork);
            dao.DeleteAndCommit(id);
        }

        /// <summary>
        /// The cut-off is moved to the end of the given day. Current rows are those deregistered on
        /// or after it, or never deregistered. Archive rows were deregistered before it. For
        /// example, passing any time on the 5th keeps a row deregistered later on the 5th as
        /// current.
        /// </summary>
        public List<TempRegistrationView> GetByPersonNumber(long personNumber, bool IsArchive, DateTime nowDateTime, bool isWithoutCheckup = false)
        {
            nowDateTime = nowDateTime.EndOfDay();
            var addWhere = " AND IsCheckup=1 ";

            if (!IsArchive)
                return _unitOfWork.ExecuteQuery<TempRegistrationView>("SELECT * FROM " + viewName + " WHERE PersonNumber = {0} AND (DeregistrationDate >= {1} OR DeregistrationDate IS NULL) " + addWhere + " ORDER BY " + orderBy,
                    personNumber, nowDateTime).ToList();
            return _unitOfWork.ExecuteQuery<TempRegistrationView>("SELECT * FROM " + viewName + " WHERE PersonNumber = {0} AND DeregistrationDate < {1} " + addWhere + " ORDER BY " + orderBy,
                    personNumber, nowDateTime).ToList();
        }
        /// <summary>
        /// Returns every checkup row for the person, with no date split.
        /// </summary>
        public List<TempRegistrationView> GetByPersonNumber(long personNumber)
        {
            return _unitOfWork.ExecuteQuery<TempRegistrationView>("SELECT * FROM " + viewName + " WHERE PersonNumber = {0} AND IsCheckup = {1} ORDER BY " + orderBy,
                    personNumber, true).ToList();
        }

        /// <summary>
        /// Writes a log entry before querying, with "Все" in place of an id when no inspectorate is
        /// given. When the inspectorate is null or has Code 0, it passes a null id, so ISNULL
        /// compares Inspectorate_Id with itself and no inspectorate filter applies. A null date
        /// bound likewise falls back to OperationDate, which leaves that side of the range open.
        /// </summary>
        public override List<TempRegistrationView> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate)
        {
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            if (!String.IsNullOrEmpty(registerName))
            {
                string inspType = inspectorate == null || inspectorate.Code == 0 ? "Все" : inspectorate.Id.ToString();
                LogSelectDAO.WriteLog(registerName, String.Format("Инспекция: {0}, c {1:dd.MM.yyyy} по {2:dd.MM.yyyy}", inspType, startDate, endDate));
            }

            string allCheckupSql = "AND IsCheckup=1";

            return _unitOfWork.ExecuteQuery<TempRegistrationView>(
                  "SELECT * FROM " + viewName + " WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id) AND OperationDate BETWEEN ISNULL({1}, OperationDate) AND ISNULL({2}, OperationDate) " + allCheckupSql + "ORDER BY " + orderBy,
                    new object[] { (inspectorate == null || inspectorate.Code == 0) ? null : (long?)inspectorate.Id, startDate, endDate })
                .ToList();
        }

        /// <summary>
        /// A non-empty Grz takes priority and filters by Grz. Otherwise the query filters by
        /// workNumber, even when workNumber is null or empty.
        /// </summary>
        protected string GetCheckupOperationViewByGrzQuery(string Grz, string workNumber)
        {
            string sql = "SELECT TOP(1) co.* FROM vwCheckupOperationTemp co";
            string sqlOrder = " ORDER BY co.OperationDate DESC";
            if (!String.IsNullOrEmpty(Grz))
            {
                sql = sql + " WHERE Grz={0}";
                return _unitOfWork.BuildQueryString(sql + sqlOrder , Grz);
            }
            sql = sql + " WHERE WorkNumber={0}";
            return _unitOfWork.BuildQueryString(sql + sqlOrder, workNumber);
        }


        /// <summary>
        /// Returns null when no checkup operation matches.
        /// </summary>
        public CheckupOperationView GetCheckupOperationViewByGrz(string Grz, string workNumber)
        {
            return _unitOfWork.ExecuteQuery<CheckupOperationView>(GetCheckupOperationViewByGrzQuery(Grz, workNumber))
                .FirstOrDefault();
        }
        
        protected string GetCheckupOperationViewByTempRegistrationIdQuery(long tempRegistration_Id)
        {
            return _unitOfWork.BuildQueryString("SELECT TOP(1) co.* FROM vwCheckupOperationTemp co WHERE TempRegistration_Id={0} ORDER BY co.OperationDate DESC", tempRegistration_Id);
        }
        /// <summary>
        /// Returns the newest checkup operation for the temporary registration, or null when it has
        /// none.
        /// </summary>
        public CheckupOperationView GetCheckupOperationViewByTempRegistrationId(long tempRegistration_Id)
        {
            return _unitOfWork.ExecuteQuery<CheckupOperationView>(GetCheckupOperationViewByTempRegistrationIdQuery(tempRegistration_Id))
                .FirstOrDefault();
        }
    }
}
