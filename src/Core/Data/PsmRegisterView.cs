using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the register of issued machine passports (PSM), vwPsmRegister.
    /// </summary>
    public partial class PsmRegisterView
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
