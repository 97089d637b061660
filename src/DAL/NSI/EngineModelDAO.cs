using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.NSI
{
    /// <summary>
    /// Engine models known for each mark.
    /// </summary>
    public class EngineModelDAO
    {
        /// <summary>
        /// Adds the engine model with these powers and volume to the mark's list, in a unit of work
        /// of its own, unless the list has it already; a blank model name adds nothing.
        /// </summary>
        public static void AddMarkEngineModelDistinct(long mark_Id, string engineModelName, decimal? enginePowerKW, decimal? enginePowerLS, decimal? engineVolume)
        {
            if (String.IsNullOrWhiteSpace(engineModelName))
                return;
            using (var unitOfWork = new UnitOfWork(false))
            {
                var models = unitOfWork.DbSet<EngineModel>();
                if (models.Any(x => x.Mark_Id == mark_Id && x.Name == engineModelName && x.PowerKW == enginePowerKW
                    && x.PowerLS == enginePowerLS && x.Volume == engineVolume))
                    return;
                models.Add(new EngineModel { Mark_Id = mark_Id, Name = engineModelName, PowerKW = enginePowerKW, PowerLS = enginePowerLS, Volume = engineVolume });
                unitOfWork.SaveChanges();
            }
        }
    }
}
