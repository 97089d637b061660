using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Named template of search parameters, saved per inspectorate.
    /// </summary>
    public partial class SetOfParameters
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
        public string Parameters { get; set; }
        public virtual Inspectorate Inspectorate { get; set; }
    }
}
