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
        public string Name { get; set; }
        public string Address { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public string Ogrn { get; set; }
        public string OkatoCode { get; set; }
        public string District { get; set; }
        public long? PersonGroup_Id { get; set; }
        public long? ActivityType_Id { get; set; }
        public bool IsActive { get; set; }
        public int Version { get; set; }
    }
}
