using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Operation done by an inspector for a person; each kind of operation keeps its own data in a
    /// table OperationSet_&lt;Kind&gt; beside OperationSet.
    /// </summary>
    public partial class Operation
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public long OperationType_Id { get; set; }
        public virtual OperationType OperationType { get; set; }
        public long Inspector_Id { get; set; }
        public virtual Inspector Inspector { get; set; }
        public long? Person_Id { get; set; }
        public string EPGUStatement_Id { get; set; }
        public virtual ICollection<OperationSpecialDocument> OperationSpecialDocument { get; set; } = new List<OperationSpecialDocument>();
        public virtual ICollection<PaidAction> PaidAction { get; set; } = new List<PaidAction>();

        /// <summary>
        /// The inspectorate of the inspector, when the inspector is loaded.
        /// </summary>
        public long? Inspectorate_Id
        {
            get { return Inspector == null ? (long?)null : Inspector.Inspectorate_Id; }
        }
    }
}
