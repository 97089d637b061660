using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// Settings of the region of this program.
    /// </summary>
    public class RegionOptionDAO : PlatformRegionOptionDAO
    {
        public RegionOptionDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
