/*
 * Reads the certificate register from the vwCertification view, optionally narrowed to one
 * inspectorate and a creation-date range. Each query method chooses between two SQL texts
 * depending on whether an inspectorate is given. The dated version first passes its bounds through
 * StartOfDay and EndOfDay. Create is overridden to return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.SqlClient;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.DAL.EPGU;


namespace IS.DaldeNia.DAL.Registration
{
    public class CertificationViewDAO : AbstractDAO<CertificationView>
    {
        #region Constructor

        public CertificationViewDAO(UnitOfWorkBase context) : base(context)
        {

        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns null instead of a new CertificationView, so callers of Create get no instance
        /// from this DAO.
        /// </summary>
        public override CertificationView Create()
        {
            return null;
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Реестр аттестатов
        /// </summary>
        public List<CertificationView> GetRegisterCertification(Inspectorate insp)
        {
            // A null inspectorate means no filter, and the whole view is returned.
            if (insp != null)
            {
                return _unitOfWork.ExecuteQuery<CertificationView>("select * from vwCertification where Inspectorate_Id ={0}", insp.Id).ToList();
            }
            else
            {
                return _unitOfWork.ExecuteQuery<CertificationView>("select * from vwCertification").ToList();
            }
        }

        /// <summary>
        /// Реестр аттестатов
        /// </summary>
        public List<CertificationView> GetRegisterCertificationByDate(Inspectorate insp,
            DateTime? startDate, DateTime? endDate)
        {
            // приводим к нужному времени
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            if (insp != null)
            {
                // A null bound is replaced by the row's own CreationDate, so that side of BETWEEN
                // always holds. With both bounds null, only the inspectorate filter applies. Rows
                // whose CreationDate is NULL fail BETWEEN and are left out.
                return _unitOfWork.ExecuteQuery<CertificationView>("select * from vwCertification where Inspectorate_Id ={0} " +
                    "and CreationDate BETWEEN ISNULL({1}, CreationDate) AND ISNULL({2}, CreationDate) ", insp.Id, startDate, endDate)
                    .ToList();
            }
            else
            {
                return _unitOfWork.ExecuteQuery<CertificationView>("select * from vwCertification where CreationDate " +
                    "BETWEEN ISNULL({0}, CreationDate) AND ISNULL({1}, CreationDate)", startDate, endDate).ToList();
            }
        }

        #endregion
    }
}
