/*
 * Fetches the rows of a car report from the SQL function fnReportCarIMNS2. When asked, it also
 * drops every application that has an operation of type 62.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data.Cache;
using IS.DaldeNia.Platform.Common;


namespace IS.DaldeNia.DAL.Registration
{
    public class CarImnsView2DAO : AbstractDAO<CarImnsView2>
    {
        #region Constructor

        public CarImnsView2DAO(UnitOfWorkBase context) : base(context) { }

        #endregion


        /// <summary>
        /// Both dates go through StartOfDay and EndOfDay before the call. A null cityDistrict is
        /// passed to the function as an empty string, not as null.
        /// </summary>
        public List<CarImnsView2> Get(long? inspectorate_Id, System.DateTime? beginDate, System.DateTime? endDate, bool? isPhysical, bool isPowerNotEmpty, string cityDistrict, bool isOnlyRegistered)
        {
            // приводим к нужному времени
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();

            var result =  _unitOfWork.ExecuteQuery<CarImnsView2>(@"SELECT * FROM fnReportCarIMNS2({0}, {1}, {2}, {3}, {4}, {5})",
                inspectorate_Id,
                beginDate, endDate,
                isPhysical,
                isPowerNotEmpty,
                cityDistrict ?? string.Empty).ToList();

            if (isOnlyRegistered)
            {
                // Every row whose Number matches a type-62 row is removed, including the type-62
                // rows themselves. For example, rows A (another type), A (type 62) and B (another
                // type) leave only B.
                var deregistrationList = result.Where(x => x.TypeOperation == 62).ToList();
                //получается только те заявления, у которых нет снятий с учета
                return result.Where(x => deregistrationList.Exists(y => y.Number == x.Number) == false).ToList();
            }

            return result;
        }
    }
}
