/*
 * Lists items sent for export for an inspectorate and date range with paging, and downloads an
 * attachment through SMEVFileTransferHelper as a byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
	public class SendItemImnsViewDAO : AbstractDAO<SendItemImnsView>
	{
		#region CRUD

		public SendItemImnsViewDAO(UnitOfWork unitOfWork) : base(unitOfWork)
		{
		}

		# endregion

		public List<SendItemImnsView> Get(long? inspectorate_Id, DateTime? beginDate, DateTime? endDate, int start,
			int limit, string sort, string search, out int count)
		{
			// Both bounds are widened to whole days before the BETWEEN, and a null inspectorate in
			// {0} turns off the inspectorate filter.
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);

			string sql =
				"SELECT * FROM vwSendItemImns WHERE ({0} IS NULL OR Inspectorate_Id = {0}) AND ImnsExportDate BETWEEN {1} AND {2}";

			if (!string.IsNullOrWhiteSpace(search))
				sql = sql + search;

			// The total is counted on the same searched query before the page is taken, so both
			// reflect the appended search.
			count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + sql + ") t", inspectorate_Id, beginDate, endDate).First();

			return _unitOfWork.ExecuteQuery<SendItemImnsView>(GetPagingWithIndex(sql, start, limit, sort), inspectorate_Id, beginDate, endDate)
				.ToList();
		}

        /// <summary>
        /// Fails early when the helper reports no configuration; a null stream raises an error
        /// carrying the helper's message.
        /// </summary>
        public byte[] GetFileByPath(string path)
        {
            try
            {
                var smev = new SMEVFileTransferHelper();

                if (!smev.IsServiceConfigurated())
                {
                    throw new Exception("Смэв сервис не настроен на сервере.");
                }

                using (var mem = new System.IO.MemoryStream())
                {
                    string message;

                    // using var disposes the remote stream when the inner block ends, after its
                    // bytes are copied into mem.
                    using var stream = smev.GetFile(path, EnumFileModelType.FileTransferAttachment, out message);

                    if (stream == null)
                    {
                        throw new Exception("Не удалось получить файл с сервера. " + message);
                    }

                    stream.CopyTo(mem);

                    return mem.ToArray();
                }
            }
            catch (Exception exc)
            {
                // Every failure, including the two thrown above, is rethrown as a plain Exception
                // whose message holds the full text of the cause; the cause itself is not attached
                // as inner exception.
                throw new Exception("Произошла ошибка при получении файла. " + ExceptionHelper.GetFullMessage(exc));
            }
        }
    }
}
