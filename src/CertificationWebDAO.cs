/*
 * Certification data access whose base query set loads each certification's related Person in the
 * same query.
 */
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using System.Data.Entity;

namespace IS.DaldeNia.DAL.Registration
{
    public class CertificationWebDAO : CertificationDAO
    {
        public CertificationWebDAO(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {          
        }

        /// <summary>
        /// Queries built on this property get Person eagerly loaded by Include.
        /// </summary>
        protected override IQueryable<Core.Data.Certification> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.Person);
            }
        }
    }
}
