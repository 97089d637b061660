/*
 * Data access for CheckupResultForNote entities, with a lookup of the notes tied to one checkup
 * result.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data.Cache;
using IS.DaldeNia.Platform.Core.Data;


namespace IS.DaldeNia.DAL.Registration
{
    public class CheckupResultForNoteDAO : AbstractDAO<CheckupResultForNote>
    {
        #region Constructor

        public CheckupResultForNoteDAO(UnitOfWorkBase context) : base(context) { }

        #endregion

        /// <summary>
        /// Filters the DbSet by CheckupResult_Id and materializes the matches. An id with no rows
        /// yields an empty list.
        /// </summary>
        public List<CheckupResultForNote> GetByCheckupResultId(long checkupResultId)
        {
            return DbSet.Where(x => x.CheckupResult_Id == checkupResultId).ToList();
        }
    }
}
