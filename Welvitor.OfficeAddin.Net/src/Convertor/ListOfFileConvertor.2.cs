/*
 * Converts a list of file paths to PDF by handing each one to the add-in manager stored by Init.
 * For each path, the manager's AllowableExtToCreatePDF decides from the lowercased extension
 * whether ConvertFileToPDF runs or the file passes through unchanged. Both constructors store the
 * manager the same way and differ only in whether a target folder goes to the base.
 */
using System.Runtime.InteropServices;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Utils;

namespace Welvitor.OfficeAddin.Net.Convertor
{
    [ComVisible(false), ClassInterface(ClassInterfaceType.None)]
    public class ListOfFileConvertor : ListConvertor<string>
    {
        #region Constructors/Init

        public ListOfFileConvertor(List<string> fileList, SettingsCreatePDF settingsCreatePDF, AddinManagerBase addinManager, string targetFolder) :
            base(fileList,settingsCreatePDF,targetFolder)
        {
            Init(addinManager);
        }

        public ListOfFileConvertor(List<string> fileList, SettingsCreatePDF settingsCreatePDF, AddinManagerBase addinManager) :
            base(fileList, settingsCreatePDF)
        {
            Init(addinManager);
        }
        
        #endregion
        #region Properties

        #endregion
        #region Methods

        protected override string GetSourceFileName(string entity)
        {
            return entity;
        }

        protected override string GetDocumentTitle(string entity)
        {
            // The title is the file path inserted into a resource format string.
            return string.Format(Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Info_DocumentCreatedFromFile, entity);
        }

        protected override string GetDocumentSubject(string entity)
        {
            // A null setting becomes an empty string.
            return SettingsCreatePDF.DocumentSubject ?? string.Empty;
        }

        protected override string GetDocumentHyperlinkBase(string entity)
        {
            return SettingsCreatePDF.DocumentHyperlinkBase ?? string.Empty;
        }

        protected override bool ConvertListItemToPDF(string entity, ConvertedFileInfo cfi, out string targetPDFFullName)
        {
            var result = true;
            // The path is lowercased before taking the extension, so "Report.XLSX" gives ".xlsx".
            string extension = Path.GetExtension(GetSourceFileName(entity).ToLower());
            var allowableExt = addinManager.AllowableExtToCreatePDF(extension);

            if (allowableExt)
            {
                result = addinManager.ConvertFileToPDF(entity, cfi);
                // The target name is read from cfi after the call, whether or not the conversion
                // succeeded.
                targetPDFFullName = cfi.TargetFullName;
            }
            else
            {
                // A file that is not converted keeps result true, and its own path becomes the
                // target name.
                targetPDFFullName = GetSourceFileName(entity);
            }
            
            return result;
        }
        
        #endregion
        #region Private members

        private void Init(AddinManagerBase addinManager)
        {
            this.addinManager = addinManager;
        }
        #endregion
        #region Data
        private AddinManagerBase addinManager;
        #endregion
    }
}
