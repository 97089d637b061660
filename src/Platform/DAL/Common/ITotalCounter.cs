namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Number of rows of a list before paging.
    /// </summary>
    public interface ITotalCounter
    {
        int? Count { get; }
    }

    public class TotalCounterBase : ITotalCounter
    {
        public int? Count { get; set; }
    }
}
