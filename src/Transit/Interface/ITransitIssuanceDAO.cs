/*
 * Declares a data-access contract that returns a single TransitIssuance for a given long
 * identifier.
 */
#region

using IS.DaldeNia.Core.Data;

#endregion

namespace IS.DaldeNia.DAL.Registration.Transit.Interface
{
    public interface ITransitIssuanceDAO
    {
        TransitIssuance GetByCarDeregistrationId(long id);
    }
}
