namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Ids of the special document (blank form) types.
    /// </summary>
    public static class PlatformSpecialDocumentTypeConsts
    {
        public const long Grz = 1;
        public const long Psm = 2;
        public const long Svr = 3;
        public const long Checkup = 4;
        public const long ActCheckup = 5;
        public const long CertificatePartTimeWorker = 6;
        public const long Transit = 7;
    }
}
