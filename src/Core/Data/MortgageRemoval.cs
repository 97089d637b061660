using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Removal of a pledge by an inspectorate.
    /// </summary>
    public partial class MortgageRemoval
    {
        public long Id { get; set; }
        public virtual MortgageOperation MortgageOperation { get; set; }
        public long Inspectorate_Id { get; set; }
        public virtual Inspectorate Inspectorate { get; set; }
    }
}
