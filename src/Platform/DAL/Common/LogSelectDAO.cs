using System;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Audit log of register reads.
    /// </summary>
    public static class LogSelectDAO
    {
        /// <summary>
        /// Stores at once, in a unit of work of its own, that the current inspector read the register.
        /// </summary>
        public static void WriteLog(string registerName, string message)
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                unitOfWork.DbSet<LogSelect>().Add(new LogSelect
                {
                    RegisterName = registerName,
                    Message = message,
                    Date = DateTime.Now,
                    Inspector_Id = Current.Inspector_Id
                });
                unitOfWork.SaveChanges();
            }
        }
    }
}
