using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Machine passport (PSM) and registration certificate (SVR) of one operation of a car.
    /// </summary>
    public partial class PsmSvr
    {
        public long OperationId { get; set; }
        public DateTime? OperationDate { get; set; }
        public string OperationType { get; set; }
        public string PsmSerie { get; set; }
        public int? PsmNumber { get; set; }
        public string SvrSerie { get; set; }
        public int? SvrNumber { get; set; }
    }
}
