using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Constraint (restriction, arrest) imposed on a car: of one type, or of several held in
    /// CarConstraintCarConstraintType.
    /// </summary>
    public partial class CarConstraint
    {
        public long Id { get; set; }
        public long Car_Id { get; set; }
        public virtual Car Car { get; set; }
        public virtual CarConstraintType CarConstraintType { get; set; }
        public virtual ICollection<CarConstraintRemoval> CarConstraintRemoval { get; set; } = new List<CarConstraintRemoval>();
        public virtual ICollection<CarConstraintCarConstraintType> CarConstraintCarConstraintType { get; set; } = new List<CarConstraintCarConstraintType>();
        public virtual Inspector Inspector { get; set; }
        public virtual Inspectorate Inspectorate { get; set; }
        public DateTime ConstraintDate { get; set; }
        public string ConstraintReason { get; set; }

        /// <summary>
        /// The inspectorate the constraint is judged from, set when it is read.
        /// </summary>
        [NotMapped]
        public long CurrentInspectorate_Id { get; set; }
    }
}
