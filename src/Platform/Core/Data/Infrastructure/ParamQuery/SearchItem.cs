namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// The value a column is filtered by; the search type of the column says how it is compared.
    /// </summary>
    public class SearchItem
    {
        /// <summary>
        /// Search type of a column that matches when its text contains the value.
        /// </summary>
        public const string Like = "Like";

        public string Value { get; set; }
    }
}
