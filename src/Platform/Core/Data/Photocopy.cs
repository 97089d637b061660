namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Scan attached to a row of another table, named by ObjectType and Object_Id.
    /// </summary>
    public partial class Photocopy
    {
        public long Id { get; set; }
        public long Object_Id { get; set; }
        public string ObjectType { get; set; }
    }
}
