namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Name of a car model, in a mark group.
    /// </summary>
    public partial class CarName
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public virtual MarkGroup MarkGroup { get; set; }
        public long? MarkGroup_Id { get; set; }
    }
}
