/*
 * Fixed ids for the seven machine categories, numbered 1 to 7 in the order declared. Use them to
 * compare against a category's Id.
 */
namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of the machine categories.
    /// </summary>
    public static class CategoryConsts
    {
        public const long AI = 1;
        public const long AIII = 2;
        public const long B = 3;
        public const long C = 4;
        public const long D = 5;
        public const long E = 6;
        public const long F = 7;
    }
}
