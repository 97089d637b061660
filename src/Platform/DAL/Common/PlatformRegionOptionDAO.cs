using System;
using System.Globalization;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Settings of the region.
    /// </summary>
    public class PlatformRegionOptionDAO : AbstractDAO<RegionOption>
    {
        public PlatformRegionOptionDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// The setting with this number, read as a whole number.
        /// </summary>
        public int GetIntOption(long optionId)
        {
            return Int32.Parse(DbSet.Single(x => x.Id == optionId).Value, CultureInfo.InvariantCulture);
        }
    }
}
