namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Person (owner).
    /// </summary>
    public partial class Person
    {
        public long Id { get; set; }
    }
}
