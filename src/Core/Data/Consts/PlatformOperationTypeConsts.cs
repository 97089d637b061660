namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of operation types (registration is 8, deregistration 14, change 25).
    /// </summary>
    public static class PlatformOperationTypeConsts
    {
        public const long CarAggregateWithoutPsmOperation = 27;
        public const long CheckupOperation = 40;
    }
}
