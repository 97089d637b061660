/*
 * Reads car types from the vwCarType view with raw SQL instead of the base entity set.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Operators;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarTypeViewDAO : AbstractDAO<CarTypeView>
    {
        public CarTypeViewDAO(UnitOfWorkBase context)
            : base(context)
        { }

        /// <summary>
        /// Loads the whole view with no ordering.
        /// </summary>
        public override List<CarTypeView> GetAll()
        {
            return this._unitOfWork.ExecuteQuery<CarTypeView>(String.Concat("SELECT * FROM vwCarType")).ToList();
        }

        public override CarTypeView GetById(long id)
        {
            // The id is passed to ExecuteQuery alongside the {0} placeholder. Single then throws
            // when no row with that id comes back, or when more than one does.
            return _unitOfWork.ExecuteQuery<CarTypeView>(String.Concat("SELECT * FROM vwCarType", " WHERE Id = {0}"), id).Single(x => x.Id == id);
        }
    }
}
