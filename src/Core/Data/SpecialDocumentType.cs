namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of special document (plate, machine passport, registration certificate...).
    /// </summary>
    public partial class SpecialDocumentType
    {
        public long Id { get; set; }
    }
}
