using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI
{
    /// <summary>
    /// Parameters of the list of a car's departures and arrivals.
    /// </summary>
    public class CarArrivalQueryParam : BaseQueryParam
    {
        public long? Car_Id { get; set; }
    }
}
