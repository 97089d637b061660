using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Core
{
    /// <summary>
    /// Protocol file returned by the tax service (IMNS) for an exported file: its header and the
    /// errors found in it.
    /// </summary>
    public class Document
    {
        public ProtocolInfo InfoProtocol { get; set; }

        public List<ErrorInfo> ErrorsInfo { get; set; }

        public class ProtocolInfo
        {
            public string FileName { get; set; }

            /// <summary>
            /// "01": no errors; "02": the file failed the format control.
            /// </summary>
            public string Sign { get; set; }

            public DateTime? DateExportFile { get; set; }
        }

        /// <summary>
        /// Error of one exported record (IdentityErrorGuid), or of the file as a whole (IdentityError "СлужЧасть").
        /// </summary>
        public class ErrorInfo
        {
            public Guid? IdentityErrorGuid { get; set; }
            public string IdentityError { get; set; }
            public string TextMessageError { get; set; }
            public string ErrorElement { get; set; }
            public string InvalidValueElement { get; set; }
        }
    }
}
