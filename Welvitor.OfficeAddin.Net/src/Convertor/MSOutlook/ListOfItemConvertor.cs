using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Utils;
using Res = Welvitor.OfficeAddin.Net.UI.Properties.Strings;
using Welvitor.OfficeAddin.Net.Wrappers;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Welvitor.OfficeAddin.Net.Convertor.MSOutlook
{
    /// <summary>
    /// provides to transform Outlook items (mails, meetings, contacts, ...) to PDF
    /// </summary>
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ListOfItemConvertor : ListConvertor<object>
    {
        /// <summary>
        /// settings managers of the 'Outlook' add-in
        /// </summary>
        private AddinManagerOutlook addinManagerOutlook;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListOfItemConvertor"/> class.
        /// </summary>
        /// <param name="itemList">The Outlook items.</param>
        /// <param name="settingsCreatePDF">The settings create PDF.</param>
        /// <param name="addinManagerOutlook">AddinManagerOutlook</param>
        public ListOfItemConvertor(List<object> itemList, SettingsCreatePDF settingsCreatePDF, AddinManagerOutlook addinManagerOutlook)
            : base(itemList, settingsCreatePDF)
        {
            this.addinManagerOutlook = addinManagerOutlook;
        }

        /// <summary>
        /// Reads a property of an item of any type; empty when the item has none.
        /// </summary>
        private static string ItemText(object entity, string propertyName)
        {
            return ObjectReflection.GetPropertyValue(entity, propertyName)?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Gets the source file name: sender and subject, as for a mail, and never empty.
        /// </summary>
        /// <param name="entity">The item selected for transforming to PDF.</param>
        /// <returns>
        /// The source file name.
        /// </returns>
        protected override string GetSourceFileName(object entity)
        {
            return FileUtilities.EscapeInvalidFilePath(string.Format("{0}_{1}", ItemText(entity, "SenderName"), ItemText(entity, "Subject")), "_");
        }

        /// <summary>
        /// Gets the title of the source document.
        /// </summary>
        /// <param name="entity">The item selected for transforming to PDF.</param>
        /// <returns>
        /// The document title
        /// </returns>
        protected override string GetDocumentTitle(object entity)
        {
            string addressProperty = addinManagerOutlook.ConnectBase.ApplicationVersion == OfficeVersion.OfficeXP ? "SenderName" : "SenderEmailAddress";
            return string.Format(Res.Msg_Info_DocumentCreatedFromEmailReceivedOnFrom, ObjectReflection.GetPropertyValue(entity, "ReceivedTime"), ItemText(entity, "SenderName"), ItemText(entity, addressProperty));
        }

        /// <summary>
        /// Gets the subject of the source document.
        /// </summary>
        /// <param name="entity">The item selected for transforming to PDF.</param>
        /// <returns>
        /// The subject of the source document.
        /// </returns>
        protected override string GetDocumentSubject(object entity)
        {
            return ItemText(entity, "Subject");
        }

        /// <summary>
        /// Converts a single item to PDF.
        /// </summary>
        /// <param name="entity">The item.</param>
        /// <param name="cfi">The information about the document to be converted.</param>
        /// <param name="targetPDFFullName">Full name of converted file.</param>
        /// <returns>
        ///   True if converting is successful; false otherwise.
        /// </returns>
        protected override bool ConvertListItemToPDF(object entity, ConvertedFileInfo cfi, out string targetPDFFullName)
        {
            bool ret = addinManagerOutlook.ConvertOutlookItemToPDF(entity, cfi);
            targetPDFFullName = cfi.TargetFullName;
            return ret;
        }
    }
}
