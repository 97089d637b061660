using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Removal (lifting) of a car constraint by an inspector of an inspectorate.
    /// </summary>
    public partial class CarConstraintRemoval
    {
        public long Id { get; set; }
        public virtual CarConstraint CarConstraint { get; set; }
        public long Inspectorate_Id { get; set; }
        public long? Inspector_Id { get; set; }
        public DateTime? RemovalDate { get; set; }
        public string RemovalReason { get; set; }
    }
}
