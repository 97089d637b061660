/*
 * Reads PsmRegisterView rows through AbstractViewRegisterDAO, overriding only viewName to give the
 * base class the view vwPsmRegister. The constructor just passes the unit of work through.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;

namespace IS.DaldeNia.DAL.Registration
{
    public class PsmRegisterViewNewDAO : AbstractViewRegisterDAO<PsmRegisterView>
    {
        #region CRUD 

        public PsmRegisterViewNewDAO(Platform.DAL.Common.UnitOfWorkBase unitOfWork) : base(unitOfWork)
        {
        }

        #endregion

        #region AbstractViewRegisterDAO method implementation 

        protected override string viewName
        {
            get
            {
                return ("vwPsmRegister");
            }
        }

        #endregion


    }
}
