using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Base DAO of one entity set: reads go through DbSetView, changes stay pending in the unit of
    /// work until it is saved.
    /// </summary>
    public abstract class AbstractDAO<T> : AbstractDAO, IAbstractDAO<T> where T : class
    {
        protected List<T> _list;

        protected AbstractDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected DbSet<T> DbSet
        {
            get { return _unitOfWork.DbSet<T>(); }
        }

        /// <summary>
        /// The query every base read starts from; subclasses add includes or a cache.
        /// </summary>
        protected virtual IQueryable<T> DbSetView
        {
            get { return DbSet; }
        }

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public virtual T GetById(long id)
        {
            var x = Expression.Parameter(typeof(T), "x");
            var byId = Expression.Lambda<System.Func<T, bool>>(Expression.Equal(Expression.Property(x, "Id"), Expression.Constant(id)), x);
            return DbSetView.SingleOrDefault(byId);
        }

        public virtual List<T> GetAll()
        {
            return DbSetView.ToList();
        }

        /// <summary>
        /// The rows of a parameter-driven list.
        /// </summary>
        public virtual List<T> GetAll(BaseQueryParam param)
        {
            return GetAllQueryMain(param).ToList();
        }

        /// <summary>
        /// The query of a parameter-driven list; by default every row of DbSetView.
        /// </summary>
        protected virtual IQueryable<T> GetAllQueryMain(BaseQueryParam param)
        {
            return DbSetView;
        }

        /// <summary>
        /// Creates a new row and adds it to the unit of work; it is stored by the next save.
        /// </summary>
        public virtual T Create()
        {
            return DbSet.Add(DbSet.Create());
        }

        /// <summary>
        /// Marks the row for removal; nothing is deleted until the unit of work is saved.
        /// </summary>
        public virtual void Delete(long id)
        {
            DbSet.Remove(DbSet.Find(id));
        }

        public virtual void DeleteAndCommit(long id)
        {
            Delete(id);
            _unitOfWork.SaveChanges();
        }
    }
}
