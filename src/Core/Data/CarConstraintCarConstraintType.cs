using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Type of a constraint held by a constraint of several types; removed on its own.
    /// </summary>
    public partial class CarConstraintCarConstraintType
    {
        public long Id { get; set; }
        public long CarConstraint_Id { get; set; }
        public long CarConstraintType_Id { get; set; }
        public virtual CarConstraintType CarConstraintType { get; set; }
        public long? Inspector_Id { get; set; }
        public virtual Inspector Inspector { get; set; }
        public bool IsRemoved { get; set; }
        public DateTime? RemovalDate { get; set; }
        public string RemovalReason { get; set; }
    }
}
