using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Operation
{
    /// <summary>
    /// Special documents (blank forms) of operations.
    /// </summary>
    public class OperationSpecialDocumentDAO : AbstractDAO<OperationSpecialDocument>
    {
        public OperationSpecialDocumentDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected override IQueryable<OperationSpecialDocument> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.SpecialDocument.SpecialDocumentBlock.InternalSubtype)
                    .Include(x => x.SpecialDocument.SpecialDocumentBlock.Subtype)
                    .Include(x => x.SpecialDocumentType)
                    .Include(x => x.OperationSpecialDocumentPurpose);
            }
        }

        /// <summary>
        /// Loads the documents of the operation, with their blocks, into the unit of work, so the
        /// operation's collection is filled.
        /// </summary>
        public void Load(long operation_Id)
        {
            DbSetView.Where(x => x.Operation.Id == operation_Id).Load();
        }

        public List<OperationSpecialDocument> GetByOperationId(long operationId)
        {
            return DbSetView.Where(x => x.Operation.Id == operationId).ToList();
        }
    }
}
