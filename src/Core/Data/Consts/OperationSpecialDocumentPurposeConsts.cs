namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of the purposes of special documents in operations.
    /// </summary>
    public static class OperationSpecialDocumentPurposeConsts
    {
        /// <summary>Document issued to the pledgee.</summary>
        public const long Mortgagee = 1;
        /// <summary>Document issued to the owner (the pledgor).</summary>
        public const long Person = 2;
    }
}
