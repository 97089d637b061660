/*
 * Reads vwCertification rows by creation-date range and optional inspectorate, either as one page
 * plus a total count or as a full report ordered by inspectorate code. Both paths widen the dates
 * to whole days before one shared builder adds the filters and fills the placeholders through the
 * unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Registration
{
    public class CertificationViewWebDAO : CertificationViewDAO
    {
        public CertificationViewWebDAO(UnitOfWorkBase context)
            : base(context)
        {
        }        

        /// <summary>
        /// The count wraps the unpaged query as a subquery, so it covers all matching rows, while
        /// only the page chosen by start, limit and sortBy is returned.
        /// </summary>
        public List<Core.Data.CertificationView> GetWithPaging(long? inspectorateId, DateTime? startDate, DateTime? endDate, int start, int limit, string sortBy, out int count, string searchBy)
        {
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);

            string query = MakeQueryStr(startDate, endDate, inspectorateId, searchBy);
            count = _unitOfWork.ExecuteQuery<int>(MakeCountQueryStr(query)).First();
            var retVal = _unitOfWork.ExecuteQuery<Core.Data.CertificationView>(GetPaging(query, start, limit, sortBy), startDate, endDate, inspectorateId).ToList();

            return retVal;
        }

        public List<Core.Data.CertificationView> GetReport(long? inspectorateId, DateTime? startDate, DateTime? endDate)
        {
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);

            // Reports take no search text.
            string query = MakeQueryStr(startDate, endDate, inspectorateId, null, "InspectorateCode");
            return _unitOfWork.ExecuteQuery<Core.Data.CertificationView>(query).ToList();
        }

        protected string MakeQueryStr(DateTime? startDate, DateTime? endDate, long? inspectorateId, string searchBy = null, string orderBy = null)
        {
            string query = "SELECT * FROM vwCertification WHERE CreationDate BETWEEN {0} AND {1}";

            // With a null id no {2} filter is added, so only the date range applies.
            if (inspectorateId.HasValue)
            {
                query += " AND Inspectorate_Id = {2}";
            }
            // searchBy is appended verbatim after the WHERE conditions, so it must continue them,
            // for example by starting with AND.
            if (!string.IsNullOrWhiteSpace(searchBy))
            {
                query += " " + searchBy;
            }
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                query += " ORDER BY " + orderBy;
            }
            return _unitOfWork.BuildQueryString(query, startDate, endDate, inspectorateId);
        }


        protected string MakeCountQueryStr(string query)
        {
            return "SELECT COUNT(*) FROM (" + query + ") t";
        }
    }
}
