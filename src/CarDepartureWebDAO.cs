/*
 * Loads CarDeparture entities, with a single-record lookup that also brings the inspector and the
 * linked arrival.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Operation;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarDepartureWebDAO : AbstractDAO<CarDeparture>
    {
        public CarDepartureWebDAO(UnitOfWork context)
            : base(context)
        {
        }

        public override CarDeparture GetById(long id)
        {
            try
            {
                // Single throws when no row or more than one row has the id. That error, and any
                // other failure, is rethrown as an ApplicationException whose message appends the
                // full text of the original error.
                return DbSetView.Include(x => x.Inspector).Include(x=>x.CarArrival).Single(x => x.Id == id);
            }
            catch (Exception e)

            {
                throw new ApplicationException("Ошибка при получении записи об убытии ТС." + Environment.NewLine + Platform.Common.ExceptionHelper.GetFullMessage(e));
            }
        }
    }
}
