/*
 * All inspectorate access comes from AbstractDAO; the constructor only hands the unit of work on.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Inspectorates.
    /// </summary>
    public class InspectorateDAO : AbstractDAO<Inspectorate>
    {
        public InspectorateDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
