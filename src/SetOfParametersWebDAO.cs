/*
 * Adds a lookup that returns the first SetOfParameters record whose name and note both equal the
 * given values, or null when none matches.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class SetOfParametersWebDAO : SetOfParametersDAO
    {
        public SetOfParametersWebDAO(UnitOfWorkBase context) : base(context)
        {
        }

        public SetOfParameters GetFirst(string name, string note)
        {
            // No ordering is applied, so if several records share the same name and note, which
            // one comes back is not fixed here.
            return DbSetView.FirstOrDefault(x => x.Name == name && x.Note==note);
        }
    }
}
