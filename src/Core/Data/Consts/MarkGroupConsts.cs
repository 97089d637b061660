namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of mark groups: the top-level groups and the subgroups of Other.
    /// </summary>
    public static class MarkGroupConsts
    {
        public const long Tractor = 1;
        public const long RoadBuilding = 2;
        public const long Agricultural = 3;
        public const long Other = 4;
        public const long Trailer = 5;
        public const long Snowmobile = 41;
        public const long Moto = 42;
        public const long Kvadro = 43;
    }
}
