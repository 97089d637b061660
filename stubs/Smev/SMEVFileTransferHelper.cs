// Replacement of the SMEV (interagency electronic interaction) file-transfer client, which this machine cannot
// reach: it serves the files of a folder on this machine, named by the setting SMEV_FILE_FOLDER (an environment
// variable); without that setting the service counts as not configured.
using System;
using System.IO;

namespace IS.DaldeNia.Platform.Common
{
    /// <summary>
    /// Kind of file the service transfers.
    /// </summary>
    public enum EnumFileModelType
    {
        FileTransferAttachment
    }

    public class SMEVFileTransferHelper
    {
        public const string FolderSetting = "SMEV_FILE_FOLDER";

        private readonly string folder = Environment.GetEnvironmentVariable(FolderSetting);

        public bool IsServiceConfigurated()
        {
            return !String.IsNullOrEmpty(folder) && Directory.Exists(folder);
        }

        /// <summary>
        /// Opens the file at path, relative to the folder; returns null with the reason in message
        /// when there is no such file.
        /// </summary>
        public Stream GetFile(string path, EnumFileModelType type, out string message)
        {
            var file = Path.Combine(folder, path);
            if (!File.Exists(file))
            {
                message = "Файл " + path + " не найден.";
                return null;
            }
            message = null;
            return File.OpenRead(file);
        }
    }
}
