using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Utils;
using Res = Welvitor.OfficeAddin.Net.UI.Properties.Strings;
using Welvitor.OfficeAddin.Net.Wrappers;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NetOffice.OutlookApi;

namespace Welvitor.OfficeAddin.Net.Convertor.MSOutlook
{
    /// <summary>
    /// provides to transform MailItem objects to PDF
    /// </summary>
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ListOfMailItemConvertor : ListConvertor<MailItem>
    {
        /// <summary>
        /// settings managers of the 'Outlook' add-in
        /// </summary>
        private AddinManagerOutlook addinManagerOutlook;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListOfMailItemConvertor"/> class.
        /// </summary>
        /// <param name="mailItemList">The mail item list.</param>
        /// <param name="settingsCreatePDF">The settings create PDF.</param>
        /// <param name="addinManagerOutlook">AddinManagerOutlook</param>
        public ListOfMailItemConvertor(List<MailItem> mailItemList, SettingsCreatePDF settingsCreatePDF, AddinManagerOutlook addinManagerOutlook)
            : base(mailItemList, settingsCreatePDF)
        {
            this.addinManagerOutlook = addinManagerOutlook;
        }

        /// <summary>
        /// Gets the source file name.
        /// </summary>
        /// <param name="entity">The message selected for transforming to PDF.</param>
        /// <returns>
        /// The source file name.
        /// </returns>
        protected override string GetSourceFileName(MailItem entity)
        {
            if (entity == null)
            {
                return string.Empty;
            }

            return FileUtilities.EscapeInvalidFilePath(string.Format("{0}_{1}", entity.SenderName, entity.Subject), "_");
        }

        /// <summary>
        /// Gets the title of the source document.
        /// </summary>
        /// <param name="entity">The message selected for transforming to PDF.</param>
        /// <returns>
        /// The document title
        /// </returns>
        protected override string GetDocumentTitle(MailItem entity)
        {
            if (addinManagerOutlook.ConnectBase.ApplicationVersion == OfficeVersion.OfficeXP)
            {
                if (entity == null)
                {
                    return string.Empty;
                }

                return string.Format(Res.Msg_Info_DocumentCreatedFromEmailReceivedOnFrom, entity.ReceivedTime, entity.SenderName, entity.SenderName);
            }
            else
            {
                if (entity == null)
                {
                    return string.Empty;
                }

                return string.Format(Res.Msg_Info_DocumentCreatedFromEmailReceivedOnFrom, entity.ReceivedTime, entity.SenderName, entity.SenderEmailAddress);
            }
        }

        /// <summary>
        /// Gets the subject of the source document.
        /// </summary>
        /// <param name="entity">The message selected for transforming to PDF.</param>
        /// <returns>
        /// The subject of the source document.
        /// </returns>
        protected override string GetDocumentSubject(MailItem entity)
        {
            if (entity == null)
            {
                return string.Empty;
            }

            return entity.Subject;
        }

        /// <summary>
        /// Converts to single document to PDF.
        /// </summary>
        /// <param name="entity">The source file wrap.</param>
        /// <param name="cfi">The information about the document to be converted.</param>
        /// <param name="targetPDFFullName">Full name of converted file.</param>
        /// <returns>
        ///   True if converting is successful; false otherwise.
        /// </returns>
        protected override bool ConvertListItemToPDF(MailItem entity, ConvertedFileInfo cfi, out string targetPDFFullName)
        {
            bool ret = addinManagerOutlook.ConvertMailItemSelectionToPDF(entity, cfi);
            targetPDFFullName = cfi.TargetFullName;
            return ret;
        }
    }

}
