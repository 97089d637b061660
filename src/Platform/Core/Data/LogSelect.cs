using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Record of a read of a register: who read it, when and with what filter.
    /// </summary>
    public partial class LogSelect
    {
        public long Id { get; set; }
        public string RegisterName { get; set; }
        public string Message { get; set; }
        public DateTime Date { get; set; }
        public long Inspector_Id { get; set; }
    }
}
