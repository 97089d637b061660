using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Row of the register of issued registration certificates (SVR), vwSvrRegister.
    /// </summary>
    public partial class SvrRegisterView
    {
        public long Id { get; set; }
        public DateTime? OperationDate { get; set; }
        public bool IsChecked { get; set; }
    }
}
