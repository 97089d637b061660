namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of the mover types of marks.
    /// </summary>
    public static class MoverTypeConsts
    {
        public const long Wheeled = 1;
        public const long Catterpillar = 2;
    }
}
