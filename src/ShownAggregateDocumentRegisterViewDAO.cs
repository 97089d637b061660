/*
 * Sets up a register DAO for shown aggregate documents. Its overrides give AbstractRegisterDAO the
 * log register name, the view vwShownAggregateDocumentRegister and OperationDate as the ordering
 * column.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Consts;


namespace IS.DaldeNia.DAL.Registration
{
    public class ShownAggregateDocumentRegisterViewDAO : AbstractRegisterDAO<ShownAggregateDocumentRegisterView>
    {
        public ShownAggregateDocumentRegisterViewDAO(UnitOfWorkBase context) : base(context) { }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterShownAggregateDocument; }
        }

        protected override string viewName
        {
            get { return "vwShownAggregateDocumentRegister"; }
        }

        protected override string orderBy
        {
            get { return "OperationDate"; }
        }

        /// <summary>
        /// Any call throws NotSupportedException, so records cannot be removed through this DAO.
        /// </summary>
        public override void Delete(long id)
        {
            throw new NotSupportedException();
        }
    }
}
