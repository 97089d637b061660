using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Operation done by an inspector; each kind of operation keeps its own data in a table
    /// OperationSet_&lt;Kind&gt; beside OperationSet.
    /// </summary>
    public partial class Operation
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public long Inspector_Id { get; set; }
        public virtual Inspector Inspector { get; set; }
    }
}
