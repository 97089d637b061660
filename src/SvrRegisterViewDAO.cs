/*
 * Reads the SVR register from the vwSvrRegister view through the shared register base, with rows
 * ordered by OperationDate.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using System;

namespace IS.DaldeNia.DAL.Registration
{
  public class SvrRegisterViewDAO : AbstractRegisterDAO<SvrRegisterView>
  {
    public SvrRegisterViewDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    protected override string registerName => LogReportConsts.RegisterSvr;

    protected override string viewName => "vwSvrRegister";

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
