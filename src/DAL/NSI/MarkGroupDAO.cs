using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.NSI
{
    /// <summary>
    /// The hierarchy of mark groups.
    /// </summary>
    public class MarkGroupDAO
    {
        /// <summary>
        /// The top-level (level 1) group that the group belongs to, itself when it is one; null for
        /// no group.
        /// </summary>
        public static long? GetLevel1MarkGroup(long? markGroup_Id)
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                var group = unitOfWork.DbSet<MarkGroup>().FirstOrDefault(x => x.Id == markGroup_Id);
                while (group != null && group.Parent_Id.HasValue)
                    group = unitOfWork.DbSet<MarkGroup>().Find(group.Parent_Id.Value);
                return group == null ? (long?)null : group.Id;
            }
        }
    }
}
