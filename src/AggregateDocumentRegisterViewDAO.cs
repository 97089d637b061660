/*
 * Reads the aggregate document register from the vwAggregateDocumentRegister view through the
 * shared register base. Rows are ordered by OperationDate, and deleting a single row is refused.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using System;

namespace IS.DaldeNia.DAL.Registration
{
  public class AggregateDocumentRegisterViewDAO : AbstractRegisterDAO<AggregateDocumentRegisterView>
  {
    public AggregateDocumentRegisterViewDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    protected override string registerName => LogReportConsts.RegisterAggregateDocument;

    protected override string viewName => "vwAggregateDocumentRegister";

    protected override string orderBy => "OperationDate";

    /// <summary>
    /// Deleting by id always throws NotSupportedException, because the rows come from a view.
    /// </summary>
    public override void Delete(long id)
    {
      throw new NotSupportedException();
    }
  }
}
