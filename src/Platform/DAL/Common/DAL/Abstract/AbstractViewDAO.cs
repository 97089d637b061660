using System.Linq;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>
    /// DAO over a database view: the rows of a parameter-driven list come from the SQL that the
    /// subclass builds for the parameter.
    /// </summary>
    public abstract class AbstractViewDAO<T> : AbstractDAO<T> where T : class
    {
        protected AbstractViewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected abstract string GetMainQueryString(BaseQueryParam param);

        protected override IQueryable<T> GetAllQueryMain(BaseQueryParam param)
        {
            return _unitOfWork.ExecuteQuery<T>(GetMainQueryString(param)).AsQueryable();
        }
    }
}
