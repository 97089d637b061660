namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Parameters of a parameter-driven list; subclasses add their own.
    /// </summary>
    public class BaseQueryParam
    {
        public long? inspectorate_Id { get; set; }
    }
}
