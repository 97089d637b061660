/*
 * Generic DAO for TempRegistrationView plus a lookup by nullable checkup id.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public interface ITempRegistrationViewDAO : IAbstractDAO<TempRegistrationView>
    {
        TempRegistrationView GetByCheckupTempRegistrationId(long? id);
    }
}
