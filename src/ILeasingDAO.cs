/*
 * Extends the generic Leasing DAO with a boolean check by leasing-company id.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public interface ILeasingDAO : IAbstractDAO<Leasing>
    {
        bool GetByLeasingCompanyId(long leasingCompany_Id);
    }
}
