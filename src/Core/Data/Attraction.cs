namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Amusement ride (attraction).
    /// </summary>
    public partial class Attraction
    {
        public long Id { get; set; }
    }
}
