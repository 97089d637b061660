using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// Unit of work of the registration database.
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        /// <summary>
        /// The connection string, or "name=..." of one in the host's configuration; the host sets it.
        /// </summary>
        public static string ConnectionString { get; set; } = "name=DaldeNiaEntities";

        /// <param name="lazyLoadingEnabled">Whether navigation properties load on first access; the
        /// DAOs load what they need with Include.</param>
        public UnitOfWork(bool lazyLoadingEnabled) : base(new DaldeNiaEntities(ConnectionString))
        {
            _context.Configuration.LazyLoadingEnabled = lazyLoadingEnabled;
        }
    
        /// <summary>
        /// Runs the stored procedure spSearchCar (the search of the car register); lists go in as
        /// comma-separated ids.
        /// </summary>
        public List<CarView> spSearchCar(long? inspectorate_Id, DateTime? reportDate, string markName, List<long> markList, List<long> personList,
            List<long> actionTypeList, List<long> personGroupList, int selectType, DateTime? registrationDateFrom, DateTime? registrationDateTo,
            DateTime? deregistrationDateFrom, DateTime? deregistrationDateTo, DateTime? svrDateFrom, DateTime? svrDateTo, DateTime? checkupDateFrom,
            DateTime? checkupDateTo, string grz, string svr, string psm, string color, string engineModel, string VIN, string engineNumber,
            string workNumber, string transmissionNumber, string mainAxleNumber, string personName, string personNumber, string inn, string ogrn,
            int? enginePowerFrom, int? enginePowerTo, int? issueYearFrom, int? issueYearTo, bool loadFullArchive, string kpp, string okatoCode,
            string district, DateTime? searchOnDate, int selectTop)
        {
            var values = new object[] { inspectorate_Id, reportDate, markName, Ids(markList), Ids(personList), Ids(actionTypeList), Ids(personGroupList),
                selectType, registrationDateFrom, registrationDateTo, deregistrationDateFrom, deregistrationDateTo, svrDateFrom, svrDateTo, checkupDateFrom,
                checkupDateTo, grz, svr, psm, color, engineModel, VIN, engineNumber, workNumber, transmissionNumber, mainAxleNumber, personName,
                personNumber, inn, ogrn, enginePowerFrom, enginePowerTo, issueYearFrom, issueYearTo, loadFullArchive, kpp, okatoCode, district,
                searchOnDate, selectTop };
            return ExecuteQuery<CarView>("EXEC spSearchCar " + String.Join(", ", values.Select((v, i) => "{" + i + "}")), values).ToList();
        }

        private static string Ids(List<long> ids)
        {
            return ids == null || ids.Count == 0 ? null : String.Join(",", ids);
        }
    }
}
