namespace IS.DaldeNia.Core
{
    /// <summary>
    /// One imported protocol file of the tax service (IMNS).
    /// </summary>
    public class CarImnsImportProtocol
    {
        public Document Document { get; set; }
    }
}
