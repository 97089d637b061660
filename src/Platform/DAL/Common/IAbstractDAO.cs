/*
 * Contract for reading entities of T, one by long id or all, and deleting by id.
 */
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public interface IAbstractDAO<T> where T : class
    {
        T GetById(long id);

        List<T> GetAll();

        void Delete(long id);

        void DeleteAndCommit(long id);
    }
}
