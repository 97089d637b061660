/*
 * Reads the PSM register from the vwPsmRegister view through the shared register base, with rows
 * ordered by OperationDate.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using System;

namespace IS.DaldeNia.DAL.Registration
{
  public class PsmRegisterViewDAO : AbstractRegisterDAO<PsmRegisterView>
  {
    public PsmRegisterViewDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    protected override string registerName => LogReportConsts.RegisterPsm;

    protected override string viewName => "vwPsmRegister";

    protected override string orderBy => "OperationDate";

    /// <summary>
    /// Deleting by id always throws NotSupportedException, so register rows cannot be removed
    /// through this DAO.
    /// </summary>
    public override void Delete(long id)
    {
      throw new NotSupportedException();
    }
  }
}
