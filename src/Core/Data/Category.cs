namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Category of a machine (driving licence category).
    /// </summary>
    public partial class Category
    {
        public long Id { get; set; }
    }
}
