/*
 * Holds only the Id key of a country row.
 */
namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Country.
    /// </summary>
    public partial class Country
    {
        public long Id { get; set; }
    }
}
