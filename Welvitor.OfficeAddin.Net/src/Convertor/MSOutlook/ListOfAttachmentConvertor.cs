using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Utils;
using Res = Welvitor.OfficeAddin.Net.UI.Properties.Strings;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NetOffice.OutlookApi;

namespace Welvitor.OfficeAddin.Net.Convertor.MSOutlook
{
    /// <summary>
    /// provides to transform mail attachments to PDF
    /// </summary>
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ListOfAttachmentConvertor : ListConvertor<Attachment>
    {
        /// <summary>
        /// settings managers of the 'Outlook' add-in
        /// </summary>
        private AddinManagerOutlook addinManagerOutlook;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListOfAttachmentConvertor"/> class.
        /// </summary>
        /// <param name="attachmentList">The attachments.</param>
        /// <param name="settingsCreatePDF">The settings create PDF.</param>
        /// <param name="addinManagerOutlook">AddinManagerOutlook</param>
        public ListOfAttachmentConvertor(List<Attachment> attachmentList, SettingsCreatePDF settingsCreatePDF, AddinManagerOutlook addinManagerOutlook)
            : base(attachmentList, settingsCreatePDF)
        {
            this.addinManagerOutlook = addinManagerOutlook;
        }

        /// <summary>
        /// Gets the source file name: the attachment's file name, whose extension decides how it is converted.
        /// </summary>
        protected override string GetSourceFileName(Attachment entity)
        {
            return entity == null ? string.Empty : entity.FileName;
        }

        /// <summary>
        /// Gets the title of the source document.
        /// </summary>
        protected override string GetDocumentTitle(Attachment entity)
        {
            return entity == null ? string.Empty : string.Format(Res.Msg_Info_DocumentCreatedFromFile, entity.FileName);
        }

        /// <summary>
        /// Gets the subject of the source document: none for an attachment.
        /// </summary>
        protected override string GetDocumentSubject(Attachment entity)
        {
            return string.Empty;
        }

        /// <summary>
        /// Converts a single attachment to PDF.
        /// </summary>
        protected override bool ConvertListItemToPDF(Attachment entity, ConvertedFileInfo cfi, out string targetPDFFullName)
        {
            bool ret = addinManagerOutlook.ConvertAttachmentToPDF(entity, cfi);
            targetPDFFullName = cfi.TargetFullName;
            return ret;
        }
    }
}
