/*
 * Returns single counts and one sum for a reporting API, each through one raw SQL query run by
 * ExecuteQuery, with the method's arguments bound positionally to {0} through {4}. Most methods
 * read one row of fnReportOperation, picked by GroupNumber with RowNumber 0, or sum OperationCount
 * from fnReportOperationSub for one operation type. The registration and returned-taxi counts join
 * the operation tables directly. A null or empty result becomes 0. Any failure is rethrown as an
 * ApplicationException that carries the text from ExceptionHelper.GetCurrentMethodName and keeps
 * the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using System.Data.SqlClient;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Register.BIApi;

namespace IS.DaldeNia.DAL.Registration
{
    public class R86BIApiDAO : AbstractDAO
    {
        public R86BIApiDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Counts type-8 operations on cars. It filters by the inspector's inspectorate, by
        /// operation date (inclusive at both ends) and by the person's group inside the subquery,
        /// and by the car's issue year in the outer query.
        /// </summary>
        public long GetCarRegistrationCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup, long? issueYear)
        {
            try
            {
                // Each ISNULL(x, column) turns a null argument into column = column. That lets
                // every row through except rows where that column is NULL, since NULL = NULL is
                // not true in SQL. For example, a null dateFrom removes only the lower date bound.
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT COUNT(o.Id) 
FROM 
(SELECT o.Id, o.OperationType_Id FROM OperationSet o JOIN vwPersonCommon p ON o.Person_Id = p.Id JOIN InspectorSet i ON o.Inspector_Id = i.Id WHERE   i.Inspectorate_Id = ISNULL({0}, i.Inspectorate_Id) AND   o.OperationDate >= ISNULL({1}, o.OperationDate) AND   o.OperationDate <= ISNULL({2}, o.OperationDate) AND   p.PersonGroup_Id = ISNULL({3}, p.PersonGroup_Id)   ) o JOIN OperationSet_CarOperation co ON co.Id = o.Id JOIN CarSet c ON c.Id = co.Car_Id WHERE    OperationType_Id IN (8) AND   c.IssueYear = ISNULL({4}, c.IssueYear)",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup,
                    issueYear).FirstOrDefault();

                // COUNT always yields one row; the value is read as int? and widened to long, and
                // a missing row would give 0.
                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                // The wrapper message carries only the method name; the details stay in the inner
                // exception.
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Reads OperationCount from group 3, row 0, of fnReportOperation for the four filters.
        /// </summary>
        public int GetCarDeregistrationCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT OperationCount FROM [dbo].[fnReportOperation] ({0}, {1}, {2}, {3}) WHERE GroupNumber = 3 AND RowNumber = 0",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                // FirstOrDefault gives null when the function returns no row for that group, and
                // GetValueOrDefault turns that into 0.
                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Same query as GetCarDeregistrationCount, reading group 4.
        /// </summary>
        public int GetCarCheckupCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT OperationCount FROM [dbo].[fnReportOperation] ({0}, {1}, {2}, {3}) WHERE GroupNumber = 4 AND RowNumber = 0",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Same query as GetCarDeregistrationCount, reading group 5.
        /// </summary>
        public int GetCertificateCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT OperationCount FROM [dbo].[fnReportOperation] ({0}, {1}, {2}, {3}) WHERE GroupNumber = 5 AND RowNumber = 0",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Same query as GetCarDeregistrationCount, reading group 1.
        /// </summary>
        public int GetAttractionRegistrationCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT OperationCount FROM [dbo].[fnReportOperation] ({0}, {1}, {2}, {3}) WHERE GroupNumber = 1 AND RowNumber = 0",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Reads OperationCount of group 11; GetFineSumCount reads OperationSum from the same row.
        /// </summary>
        public int GetProtocolCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT OperationCount FROM [dbo].[fnReportOperation] ({0}, {1}, {2}, {3}) WHERE GroupNumber = 11 AND RowNumber = 0",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        public decimal GetFineSumCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                // Reads the same row as GetProtocolCount, but takes the OperationSum column as
                // decimal?. A missing row or a NULL sum returns 0m.
                var sum = _unitOfWork.ExecuteQuery<decimal?>(@"
SELECT OperationSum FROM [dbo].[fnReportOperation] ({0}, {1}, {2}, {3}) WHERE GroupNumber = 11 AND RowNumber = 0",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return sum.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Sums OperationCount over the fnReportOperationSub rows of operation type 30. With no
        /// rows, SUM returns NULL, which becomes 0.
        /// </summary>
        public int GetAttractionDeregistrationCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT SUM(OperationCount) FROM fnReportOperationSub({0}, {1}, {2}, {3}) WHERE OperationType_Id IN (30)",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Same as GetAttractionDeregistrationCount, for operation type 52.
        /// </summary>
        public int GetTaxiCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT SUM(OperationCount) FROM fnReportOperationSub({0}, {1}, {2}, {3}) WHERE OperationType_Id IN (52)",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Counts type-52 operations like GetTaxiCount, but applies the date range to the taxi
        /// record's CancellationDate instead of the operation date. Inspectorate and person group
        /// still filter the inner query.
        /// </summary>
        public int GetTaxiReturnedCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                // The arguments keep the same positional order as in the other methods, so {1} and
                // {2} appear only in the outer WHERE while {0} and {3} sit in the subquery.
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT COUNT(o.Id) 
FROM 
(SELECT o.Id, o.OperationType_Id FROM OperationSet o JOIN vwPersonCommon p ON o.Person_Id = p.Id JOIN InspectorSet i ON o.Inspector_Id = i.Id WHERE   i.Inspectorate_Id = ISNULL({0}, i.Inspectorate_Id) AND   p.PersonGroup_Id = ISNULL({3}, p.PersonGroup_Id)   ) o JOIN OperationSet_Taxi t ON t.Id = o.Id WHERE    OperationType_Id IN (52) AND   t.CancellationDate >= ISNULL({1}, t.CancellationDate) AND   t.CancellationDate <= ISNULL({2}, t.CancellationDate)",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }

        /// <summary>
        /// Same as GetAttractionDeregistrationCount, for operation type 37.
        /// </summary>
        public int GetPrescriptionCount(long? inspectorate_id, DateTime? dateFrom, DateTime? dateTo, long? personGroup)
        {
            try
            {
                var count = _unitOfWork.ExecuteQuery<int?>(@"
SELECT SUM(OperationCount) FROM fnReportOperationSub({0}, {1}, {2}, {3}) WHERE OperationType_Id IN (37)",
                    inspectorate_id,
                    dateFrom,
                    dateTo,
                    personGroup).FirstOrDefault();

                return count.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Platform.Common.ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }
    }
}
