namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Inspector (official) of an inspectorate.
    /// </summary>
    public partial class Inspector
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long Inspectorate_Id { get; set; }
        public virtual Inspectorate Inspectorate { get; set; }
    }
}
