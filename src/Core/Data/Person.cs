namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Person (owner); each change of a person is a new row (Version) with the same Number, and
    /// the active row is the current one.
    /// </summary>
    public partial class Person
    {
        public long Id { get; set; }
        public long Number { get; set; }
        public bool IsActive { get; set; }
        public int Version { get; set; }
    }
}
