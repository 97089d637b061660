/*
 * Reads CarConstraint entities by car, by id, or by date, reason and type, each with its own set
 * of eagerly loaded related data. DbSetView replaces the base query with one that includes
 * CarConstraintType and CarConstraintRemoval. Get stamps every result with an inspectorate id, and
 * GetCurrentRemoval uses Current's inspectorate to choose among a constraint's removals.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarConstraintDAO : AbstractDAO<CarConstraint>
    {
        public CarConstraintDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected override IQueryable<CarConstraint> DbSetView
        {
            get
            {
                return DbSet
                    .Include(x => x.CarConstraintType)
                    .Include(x => x.CarConstraintRemoval);
            }
        }

        /// <summary>
        /// Includes the type, the removals, the linked constraint types, the inspector and the
        /// inspectorate. After loading, every result gets CurrentInspectorate_Id: inspectorateId
        /// when given, otherwise Current.Inspectorate_Id. For example, passing 7 stamps 7 on all
        /// results, and passing null stamps Current's value.
        /// </summary>
        public List<CarConstraint> Get(long car_Id, long? inspectorateId = null)
        {
            var list = DbSet
                                    .Where(x => x.Car.Id == car_Id)
                    .Include(x => x.CarConstraintType)
                    .Include(x => x.CarConstraintRemoval)
                    .Include(x => x.CarConstraintCarConstraintType.Select(p => p.CarConstraintType))
                    .Include(x => x.Inspector)
                    .Include(x => x.Inspectorate)
                    .ToList();
            foreach (CarConstraint c in list)
                c.CurrentInspectorate_Id = inspectorateId.HasValue ? inspectorateId.Value : Current.Inspectorate_Id;

            return list;
        }

        /// <summary>
        /// Uses the same includes as Get, but does not set CurrentInspectorate_Id. Single throws
        /// when no constraint has this id.
        /// </summary>
        public override CarConstraint GetById(long carConstraint_Id)
        {
            return DbSet
                .Where(x => x.Id == carConstraint_Id)
                .Include(x => x.CarConstraintType)
                .Include(x => x.CarConstraintRemoval)
                .Include(x => x.CarConstraintCarConstraintType.Select(p => p.CarConstraintType))
                .Include(x => x.Inspector)
                .Include(x => x.Inspectorate)
                .Single();
        }

        /// <summary>
        /// Filters the item's CarConstraintRemoval collection in memory and prefers the removal
        /// whose Inspectorate_Id matches Current's. If none matches, it falls back to the first
        /// removal, and it returns null when the collection is empty.
        /// </summary>
        public CarConstraintRemoval GetCurrentRemoval(CarConstraint item)
        {
            var currentRemoval =
                item.CarConstraintRemoval.Where(x => x.Inspectorate_Id == Current.Inspectorate_Id).FirstOrDefault();

            return currentRemoval == null ? item.CarConstraintRemoval.FirstOrDefault() : currentRemoval;
        }

        /// <summary>
        /// ConstraintDate must match exactly, and ConstraintReason is compared only when
        /// constraintReason is non-empty. A non-null typeId requires a CarConstraintType with that
        /// Id, while a null typeId selects only constraints with no CarConstraintType, not every
        /// type.
        /// </summary>
        public List<CarConstraint> GetByDateAndReasonAndTypeId(DateTime constraintDate, string constraintReason, long? typeId)
        {
            if (typeId != null)
            {
                if (string.IsNullOrEmpty(constraintReason))
                {
                    return DbSet
                                        .Include(x => x.CarConstraintType)
                                        .Where(x => x.ConstraintDate == constraintDate && x.CarConstraintType.Id == typeId.Value)
                                        .ToList();
                }
                else
                {
                    return DbSet
                                        .Include(x => x.CarConstraintType)
                                        .Where(x => x.ConstraintDate == constraintDate && x.ConstraintReason == constraintReason && x.CarConstraintType.Id == typeId.Value)
                                        .ToList();
                }
            }
            else 
            {
                // Both null-type branches also include CarConstraintCarConstraintType.
                if (string.IsNullOrEmpty(constraintReason))
                {
                    return DbSet
                                        .Include(x => x.CarConstraintType)
                                        .Include(x => x.CarConstraintCarConstraintType)
                                        .Where(x => x.ConstraintDate == constraintDate && x.CarConstraintType == null)
                                        .ToList();
                }
                else
                {
                    return DbSet
                                        .Include(x => x.CarConstraintType)
                                        .Include(x => x.CarConstraintCarConstraintType)
                                        .Where(x => x.ConstraintDate == constraintDate && x.ConstraintReason == constraintReason && x.CarConstraintType == null)
                                        .ToList();
                }
            }
        }

        /// <summary>
        /// Filters on the Car_Id column and includes nothing, unlike Get.
        /// </summary>
        public List<CarConstraint> GetByCarId(long car_id)
        {
            return DbSet
                            .Where(x => x.Car_Id == car_id)
                            .ToList();
        }
    }
}
