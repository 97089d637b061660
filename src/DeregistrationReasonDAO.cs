/*
 * Reads deregistration reasons through the unit of work passed to the constructor; GetAll
 * overrides the base to return every row of DbSetView sorted by Name.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class DeregistrationReasonDAO : AbstractDAO<DeregistrationReason>
    {
        public DeregistrationReasonDAO(UnitOfWorkBase context) : base(context) { }

        public override List<DeregistrationReason> GetAll()
        {
            return DbSetView.OrderBy(x => x.Name).ToList();
        }
    }
}
