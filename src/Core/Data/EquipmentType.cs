namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Equipment type.
    /// </summary>
    public partial class EquipmentType
    {
        public long Id { get; set; }
    }
}
