/*
 * Reads the link rows between a car constraint and its constraint types. Both lookups by
 * constraint eagerly load the inspector, the inspector's inspectorate and the type. The removal
 * lookup returns plain rows matched on a removal record's fields.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.DAL.Operation.Util;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarConstraintCarConstraintTypeDAO : AbstractDAO<CarConstraintCarConstraintType>
    {

        public CarConstraintCarConstraintTypeDAO(UnitOfWorkBase context)
            : base(context)
        { }

        public List<CarConstraintCarConstraintType> Get(long carConstraint_Id)
        {
            return DbSet.Where(x => x.CarConstraint_Id == carConstraint_Id)
                .Include(x => x.Inspector)
                .Include(x => x.Inspector.Inspectorate)
                .Include(x => x.CarConstraintType).ToList();
        }
        
        /// <summary>
        /// Same as Get but narrowed to one type id, so an empty list means the constraint has no
        /// link of that type.
        /// </summary>
        public List<CarConstraintCarConstraintType> GetByConstraintAndType(long carConstraint_Id, long type_Id)
        {
            return DbSet.Where(x => x.CarConstraint_Id == carConstraint_Id)
                .Where(x => x.CarConstraintType_Id == type_Id)
                .Include(x => x.Inspector)
                .Include(x => x.Inspector.Inspectorate)
                .Include(x => x.CarConstraintType).ToList();
        }

        /// <summary>
        /// Finds links removed with one removal record: IsRemoved set, and the same removal date,
        /// inspector and constraint id. item.CarConstraint must be set, because its Id is read.
        /// </summary>
        public List<CarConstraintCarConstraintType> GetAllRemovedByConstraintRmoval(CarConstraintRemoval item)
        {
            // A blank or whitespace reason drops the reason test, so rows with any reason match.
            if (!String.IsNullOrWhiteSpace(item.RemovalReason))
                return DbSet.Where(x => x.IsRemoved == true && x.RemovalDate == item.RemovalDate && x.RemovalReason == item.RemovalReason && x.Inspector_Id == item.Inspector_Id && x.CarConstraint_Id == item.CarConstraint.Id).ToList();
            else
                return DbSet.Where(x => x.IsRemoved == true && x.RemovalDate == item.RemovalDate && x.Inspector_Id == item.Inspector_Id && x.CarConstraint_Id == item.CarConstraint.Id).ToList();
        }
    }
}
