using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>
    /// Register over a database view (viewName) with the columns Id and Inspectorate_Id, listed
    /// for the inspectorate of a query parameter.
    /// </summary>
    public abstract class AbstractViewRegisterDAO<T> : AbstractDAO<T> where T : class
    {
        protected AbstractViewRegisterDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected abstract string viewName { get; }

        public override T GetById(long id)
        {
            return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " WHERE Id = {0}", id).SingleOrDefault();
        }

        public override List<T> GetAll()
        {
            return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName).ToList();
        }

        /// <summary>
        /// The rows of the inspectorate in param; every row when it names none.
        /// </summary>
        protected override IQueryable<T> GetAllQueryMain(BaseQueryParam param)
        {
            return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id)", param.inspectorate_Id).AsQueryable();
        }
    }
}
