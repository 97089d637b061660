namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Group of marks; groups form a hierarchy of levels.
    /// </summary>
    public partial class MarkGroup
    {
        public long Id { get; set; }
        public int GroupLevel { get; set; }
        public long? Parent_Id { get; set; }
        public long? CarType_Id { get; set; }
    }
}
