/*
 * Checks the DAOs around ImnsExport records: a paged view of sent records, file download through
 * the folder named by SMEVFileTransferHelper.FolderSetting, lookups by operation and by a list of
 * ids, and UpdateImnsExportError. That last method applies a protocol's error entries to the
 * export rows of the named file. The constructor stores one inspector of the current inspectorate
 * and one operation, and every export made by the Export helper is tied to both, so each test
 * varies only the file name, the document id and the export date. Errors reach a row when their
 * IdentityErrorGuid matches its Document_Id, and the protocol Sign decides which rows are touched
 * at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.Registration.Tests
{
    public class ImnsTests : DatabaseTest
    {
        /// <summary>
        /// A fixed timestamp lets export dates and DateAccept be compared exactly.
        /// </summary>
        private static readonly DateTime March = new DateTime(2026, 3, 10, 15, 0, 0);
        private readonly Inspector inspector;
        private readonly CarOperation operation;

        public ImnsTests()
        {
            inspector = Store(new Inspector { Inspectorate = Current.Inspectorate });
            operation = Store(new CarOperation { OperationType_Id = 8, OperationDate = March, Inspector = inspector });
        }

        private ImnsExport Export(string file, Guid? document, DateTime? exported = null)
        {
            // IsErrorCorrected starts as true so the tests can see UpdateImnsExportError set it to
            // false.
            return Store(new ImnsExport { CarOperation_Id = operation.Id, Inspector = inspector, FileName = file, Document_Id = document, ImnsExportDate = exported, IsErrorCorrected = true });
        }

        private static Document Protocol(string sign, string file, params Document.ErrorInfo[] errors)
        {
            return new Document { InfoProtocol = new Document.ProtocolInfo { Sign = sign, FileName = file, DateExportFile = March }, ErrorsInfo = errors.ToList() };
        }

        private static Document.ErrorInfo Error(Guid? record, string text, string identity = null)
        {
            // ErrorElement and InvalidValueElement are fixed, so every formatted error carries the
            // same element line and value line.
            return new Document.ErrorInfo { IdentityErrorGuid = record, IdentityError = identity, TextMessageError = text, ErrorElement = "ИНН", InvalidValueElement = "0" };
        }

        [Fact]
        public void SendItemImns_pages_the_records_sent_in_a_period()
        {
            var first = Export("a.xml", null, March);
            var second = Export("b.xml", null, March.AddDays(1));
            Export("c.xml", null, March.AddDays(9));
            var dao = new SendItemImnsViewDAO(Uow);
            int count;

            // Sorted by export date descending, the two exports in the period come out as second,
            // then first. The 1 passed before the page size skips one row and leaves first, while
            // count still reports both matching rows.
            var page = dao.Get(null, March, March.AddDays(1), 1, 5, "ImnsExportDate DESC", null, out count);

            Assert.Equal(new[] { first.Id }, page.Select(x => x.Id));
            Assert.Equal(2, count);
            // With no start and an end of March, nothing is returned, even though the first export
            // carries exactly that timestamp.
            Assert.Empty(dao.Get(Current.Inspectorate_Id, null, March, 0, 5, "Id", null, out count));
            // The string argument works as an extra condition on the view, and narrows the two
            // exports in the period to the one for b.xml.
            Assert.Equal(new[] { second.Id }, dao.Get(Current.Inspectorate_Id, March, March.AddDays(1), 0, 5, "Id", " AND FileName = 'b.xml'", out count).Select(x => x.Id));
        }

        [Fact]
        public void SendItemImns_downloads_a_sent_file_from_the_file_service()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(Path.Combine(folder, "a.xml"), new byte[] { 1, 2, 3 });
            var dao = new SendItemImnsViewDAO(Uow);
            try
            {
                // With the folder setting cleared, GetFileByPath throws a plain Exception whose
                // message says the service is not configured.
                Environment.SetEnvironmentVariable(SMEVFileTransferHelper.FolderSetting, null);
                Assert.Equal("Произошла ошибка при получении файла. Смэв сервис не настроен на сервере.", Assert.Throws<Exception>(() => dao.GetFileByPath("a.xml")).Message);

                Environment.SetEnvironmentVariable(SMEVFileTransferHelper.FolderSetting, folder);
                Assert.Equal(new byte[] { 1, 2, 3 }, dao.GetFileByPath("a.xml"));
                // A file that is missing from the configured folder fails with the same leading
                // text, then a server-failure detail and further text.
                Assert.StartsWith("Произошла ошибка при получении файла. Не удалось получить файл с сервера. ", Assert.Throws<Exception>(() => dao.GetFileByPath("b.xml")).Message);
            }
            finally
            {
                // The variable is reset in finally so the folder setting does not leak into other
                // tests in the same process.
                Environment.SetEnvironmentVariable(SMEVFileTransferHelper.FolderSetting, null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ImnsExport_records_are_read_by_operation_and_by_ids()
        {
            var export = Export("a.xml", null);
            var dao = new ImnsExportDAO(new UnitOfWork(false));

            Assert.Equal(new[] { export.Id }, dao.Get(operation.Id).Select(x => x.Id));
            // The id -1 matches nothing and is dropped, so Single succeeds. The row's Inspector is
            // reachable and points back to the current inspectorate.
            Assert.Equal(Current.Inspectorate_Id, dao.GetByListId(new List<long> { export.Id, -1 }).Single().Inspector.Inspectorate_Id);
            Assert.Empty(dao.Get(-1));
        }

        [Fact]
        public void UpdateImnsExportError_writes_each_records_errors()
        {
            var record = Guid.NewGuid();
            var failed = Export("a.xml", record);
            Export("a.xml", Guid.NewGuid());
            var dao = new ImnsExportDAO(Uow);

            // Both errors carry the same record guid, so both land on one row. The other export of
            // the same file has a different guid and is not returned.
            var changed = dao.UpdateImnsExportError(Protocol("03", "a.xml", Error(record, "Неверный ИНН"), Error(record, "Пустое поле")));

            Assert.Equal(new[] { failed.Id }, changed.Select(x => x.Id));
            // Each error becomes its text and a full stop, an element line and a value line, each
            // ended by CRLF. Consecutive errors are separated by an extra blank line.
            Assert.Equal("Неверный ИНН.\r\nЭлемент: \"ИНН\".\r\nЗначение \"0\"\r\n\r\nПустое поле.\r\nЭлемент: \"ИНН\".\r\nЗначение \"0\"\r\n", changed[0].Error);
            Assert.Equal(March, changed[0].DateAccept);
            // A row that receives errors is marked as not corrected.
            Assert.False(changed[0].IsErrorCorrected);
        }

        [Fact]
        public void UpdateImnsExportError_of_a_protocol_follows_its_sign()
        {
            var record = Guid.NewGuid();
            var first = Export("a.xml", record);
            var second = Export("a.xml", Guid.NewGuid());
            // This export has no Document_Id, so the whole-file case below never returns it.
            Export("a.xml", null);
            var dao = new ImnsExportDAO(Uow);
            var fileError = Error(null, "Неверный формат", "СлужЧасть");

            // Under sign 01 no row is touched, and the method returns null rather than an empty
            // list.
            Assert.Null(dao.UpdateImnsExportError(new CarImnsImportProtocol { Document = Protocol("01", "a.xml") }));

            // Under sign 02 the file-level error, which has an identity but no record guid, goes
            // to every export of the file that has a Document_Id.
            var wholeFile = dao.UpdateImnsExportError(new CarImnsImportProtocol { Document = Protocol("02", "a.xml", fileError) });
            Assert.Equal(new[] { first.Id, second.Id }, wholeFile.Select(x => x.Id).OrderBy(x => x));
            Assert.All(wholeFile, x => Assert.StartsWith("Неверный формат.", x.Error));

            var other = Guid.NewGuid();
            var third = Export("a.xml", other);
            // Under sign 03 each record error goes to its own row, and the file-level error
            // follows after a blank line. A row with no record error in the protocol is not
            // returned at all.
            var mixed = dao.UpdateImnsExportError(new CarImnsImportProtocol { Document = Protocol("03", "a.xml", fileError, Error(record, "Неверный ИНН"), Error(other, "Пустое поле")) });
            var errorOf = mixed.ToDictionary(x => x.Id, x => x.Error);
            Assert.StartsWith("Неверный ИНН.", errorOf[first.Id]);
            Assert.StartsWith("Пустое поле.", errorOf[third.Id]);
            Assert.Contains("\r\n\r\nНеверный формат.", errorOf[first.Id]);
            Assert.Contains("\r\n\r\nНеверный формат.", errorOf[third.Id]);
            Assert.False(errorOf.ContainsKey(second.Id));
        }
    }
}
