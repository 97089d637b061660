/*
 * Writes the results of an imported protocol onto ImnsExport rows and reads those rows back by
 * operation or by id. Protocol error entries are matched to rows through Document_Id, or, when
 * InfoProtocol.Sign is "02", by file name. Matched rows get error text, the protocol's export
 * date, the current time and a cleared IsErrorCorrected flag. The protocol overload chooses a path
 * from Sign and from errors whose IdentityError is "СлужЧасть", then may hand off to the Document
 * overload. Neither update method calls SaveChanges itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Text;
using IS.DaldeNia.Core;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.EPGU;

namespace IS.DaldeNia.DAL.Registration
{
    public class ImnsExportDAO: AbstractDAO<ImnsExport>
    {
        public ImnsExportDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<ImnsExport> Get(long operation_Id)
        {
            // Queries DbSet directly, so Inspector is not eager-loaded on these results.
            return DbSet.Where(x => x.CarOperation_Id == operation_Id).ToList();
        }
        
        /// <summary>
        /// Eager-loads Inspector for the update queries and GetByListId.
        /// </summary>
        protected override IQueryable<ImnsExport> DbSetView
        {
            get { return DbSet.Include(x => x.Inspector); }
        }

        public List<ImnsExport> UpdateImnsExportError(Document document)
        {          
            var errors = document.ErrorsInfo.ToList();
            // Each error's IdentityErrorGuid is compared with a row's Document_Id, so one row can
            // gather several errors.
            var ids = errors.Select(x => x.IdentityErrorGuid).ToList();
            var imns = DbSetView.Where(x => ids.Contains(x.Document_Id)).ToList();

            foreach(var imn in imns)
            {
                // Each error becomes three lines: message, element and invalid value.
                var errorsForImn =
                    errors.Where(x => x.IdentityErrorGuid == imn.Document_Id)
                          .Select(x =>
                          x.TextMessageError + ".\r\n" + "Элемент: \"" + x.ErrorElement + "\"." +
                          "\r\n" + "Значение \"" + x.InvalidValueElement + "\"\r\n").ToList();

                // Errors join with a blank line between them and replace any earlier Error text.
                imn.Error = string.Join("\r\n", errorsForImn);
                imn.DateAccept = document.InfoProtocol.DateExportFile;
                imn.DateImportProtocol = DateTime.Now;
                imn.IsErrorCorrected = false;
            }

            return imns;
        }

        public List<ImnsExport> UpdateImnsExportError(CarImnsImportProtocol protocol)
        {

            // Sign "01" yields null, not an empty list, so callers must check for null.
            if(protocol.Document.InfoProtocol.Sign == "01")
                return null;
             
            var errorsfortransport =
                        protocol.Document.ErrorsInfo.Where(
                            x => x.IdentityError == "СлужЧасть").ToList();

            var result = new List<ImnsExport>();
            var sharedMessage = new StringBuilder();

            // With no "СлужЧасть" errors, only the per-record path below runs.
            if(errorsfortransport.Count > 0)
            {

                foreach (var error in errorsfortransport)
                {
                    sharedMessage.Append(error.TextMessageError + ".\r\n" + "Элемент: \"" + error.ErrorElement + "\"." +
                        "\r\n" + "Значение \"" + error.InvalidValueElement + "\"\r\n");
                }

                //Ответка в которой сообщение протокол со сообщением о формат контроле, находится в том же фале,
                //что и документ в целом
                if (protocol.Document.InfoProtocol.Sign == "02")
                {

                    // Every row of the named file that has a document id gets the same shared
                    // message, which replaces its Error.
                    var fileRecords = DbSetView.Where(x => x.Document_Id != null && x.FileName == protocol.Document.InfoProtocol.FileName).ToList();

                    foreach (var item in fileRecords)
                    {
                        item.Error = sharedMessage.ToString();

                        item.DateImportProtocol = DateTime.Now;
                        item.DateAccept = protocol.Document.InfoProtocol.DateExportFile;
                        item.IsErrorCorrected = false;
                    }
                    result = fileRecords;
                }
               else
                {
                    // Otherwise per-record errors are applied first, then the shared message
                    // is added to the error text of every record returned.
                    result = UpdateImnsExportError(protocol.Document);
                    // Appends after the per-record text; a row with no per-record error is not in
                    // result and gets nothing.
                    foreach (var item in result)
                        item.Error += "\r\n" + sharedMessage.ToString();
                }
            }
            else
            result = UpdateImnsExportError(protocol.Document);

            return result;
        }

        public List<ImnsExport> GetByListId(List<long> ids)
        {
            return DbSetView.Where(x => ids.Contains(x.Id)).ToList();
        }
    }
}
