/*
 * Builds the raw query for the departure/arrival view of a single car from a CarArrivalQueryParam.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;
using System;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarDepartureArrivalViewWebDAO : AbstractViewDAO<CarDepartureArrivalView>
    {
        public CarDepartureArrivalViewWebDAO(UnitOfWork context)
            : base(context)
        { }

        protected override String GetMainQueryString(BaseQueryParam param)
        {
            // Any other parameter type, or a missing or non-positive Car_Id, stops with an
            // Exception before any SQL is built.
            if (!(param is CarArrivalQueryParam)) throw new Exception("Ти параметров для выборки убытия/прибытия не является CarArrivalQueryParam.");
            var arrivalParam = (CarArrivalQueryParam)param;
            if (!arrivalParam.Car_Id.HasValue || arrivalParam.Car_Id <= 0) throw new Exception("Отсутствует идентификатор ТС для запроса убития.прибытия.");
            // The id is formatted into the text: for example, Car_Id 42 gives SELECT * FROM
            // vwCarDepartureArrival WHERE Car_Id = 42.
            return String.Format("SELECT * FROM vwCarDepartureArrival WHERE Car_Id = {0}", arrivalParam.Car_Id);
        }
    }
}
