using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Leasing company of an inspectorate; removal only clears IsActive.
    /// </summary>
    public partial class LeasingCompany
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public long Inspectorate_Id { get; set; }
        public virtual Inspectorate Inspectorate { get; set; }
    }
}
