namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Mark (model) of a car, with its name, mover type and mass.
    /// </summary>
    public partial class Mark
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public virtual CarName CarName { get; set; }
        public long? CarName_Id { get; set; }
        public long? Inspectorate_Id { get; set; }
        public long? MoverType_Id { get; set; }
        public decimal Mass { get; set; }
    }
}
