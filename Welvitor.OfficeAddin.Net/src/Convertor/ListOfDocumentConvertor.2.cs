/*
 * Converts the add-in's active document to PDF as one step of a list conversion, with the work
 * done in ConvertItem. File names and titles come from the add-in manager's active document,
 * whatever entity is passed. When no target folder was given, the first call asks the user for a
 * folder or file name and stores the folder in TargetFolder, so later items skip the dialog. Cfi
 * is created for the first item and, when items are grouped, reused by the items after it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using System.IO;
using System.Windows.Forms;
using Welvitor.OfficeAddin.Net.Common.Enums;

namespace Welvitor.OfficeAddin.Net.Convertor
{
    [ComVisible(false), ClassInterface(ClassInterfaceType.None)]
    public class ListOfDocumentConvertor : ListConvertor<object>
    {
        /// <summary>
        /// Supplies the active document's file name and does the actual conversion; set once
        /// through Init by either constructor.
        /// </summary>
        private AddinManagerBase addinManager;

        public ListOfDocumentConvertor(List<object> documentList, SettingsCreatePDF settingsCreatePDF, AddinManagerBase addinManager, string targetFolder) :
            base(documentList,settingsCreatePDF,targetFolder)
        {
            Init(addinManager);
        }

        public ListOfDocumentConvertor(List<object> documentList, SettingsCreatePDF settingsCreatePDF, AddinManagerBase addinManager) :
            base(documentList, settingsCreatePDF)
        {
            Init(addinManager);
        }

        /// <summary>
        /// The entity is ignored, so every item reports the same active document's name.
        /// </summary>
        protected override string GetSourceFileName(object entity)
        {
            return addinManager.ActiveDocumentFileName;
        }

        protected override string GetDocumentTitle(object entity)
        {
            return string.Format(Strings.Msg_Info_DocumentCreatedFromFile, addinManager.ActiveDocumentFileName);
        }

        /// <summary>
        /// Reads the value back from the settings, so ConvertItem writes it back unchanged, or as
        /// empty if it was null.
        /// </summary>
        protected override string GetDocumentSubject(object entity)
        {
            return SettingsCreatePDF.DocumentSubject ?? string.Empty;
        }

        protected override string GetDocumentHyperlinkBase(object entity)
        {
            return SettingsCreatePDF.DocumentHyperlinkBase ?? string.Empty;
        }

        protected override bool ConvertItem(object entity,
                                            int index,
                                            ref bool bResult,
                                            out string targetPDFFullName)
        {
            targetPDFFullName = null;
            string sourceFileName = GetSourceFileName(entity);
            string newFilename = Path.GetFileNameWithoutExtension(sourceFileName);
            SettingsCreatePDF.DocumentTitle = GetDocumentTitle(entity);
            SettingsCreatePDF.DocumentSubject = GetDocumentSubject(entity);
            SettingsCreatePDF.DocumentHyperlinkBase = GetDocumentHyperlinkBase(entity);
            FileExistAction fileExistAction = FileExistAction.Overwrite;

            // With no target folder, the user chooses one; a preset folder skips all dialogs.
            if (string.IsNullOrEmpty(TargetFolder))
            {
                var targetFolder = "";
                // If multiple items are in a list for Group into single PDF option, then ask user for a file name
                if (ConvertedList.Count == 1 || (MultipleEmailsTo == GroupingPDF.Merge))
                {
                    // Get the target PDF file path and name
                    newFilename = FileUtilities.ChoosePDFFileName(SettingsCreatePDF, sourceFileName, out fileExistAction);
                    // An empty name means the user cancelled the file dialog, which stops the
                    // conversion by returning false.
                    if (string.IsNullOrEmpty(newFilename))
                        return false;

                    // The chosen full path is split, so the folder becomes TargetFolder and only
                    // the bare name stays in newFilename.
                    targetFolder = Path.GetDirectoryName(newFilename);
                    if (!FileUtilities.ValidateAccessibleDirectory(ref targetFolder, SettingsCreatePDF, sourceFileName))
                        return false;

                    newFilename = Path.GetFileName(newFilename);
                }
                else
                {
                    // Let user select the target directory for PDF file(s)
                    targetFolder = FileUtilities.ChooseDirectoryName(SettingsCreatePDF, newFilename);
                    if (string.IsNullOrEmpty(targetFolder) || !FileUtilities.ValidateAccessibleDirectory(ref targetFolder, SettingsCreatePDF, sourceFileName))
                    {
                        return false;
                    }
                    // For example "C:\Docs\Report.docx" gives "Report" and then "Report.pdf"
                    // inside the chosen folder.
                    newFilename += ".pdf";
                }
                // Stored so the next items of the list reuse this folder without asking again.
                TargetFolder = targetFolder;
            }
            else
            {
                newFilename += ".pdf";
            }

            // The name is passed by ref, so the check may replace it.
            bool isValidPath = FileUtilities.ValidateFilePath(TargetFolder, ref newFilename, true);
            if (!isValidPath)
            {
                // The path-length message is shown only for a single-item list. Returning true
                // with bResult unchanged lets a longer list go on with its next item.
                if(ConvertedList.Count == 1)
                {
                    string msg = string.Format(Strings.Msg_Error_ExceedingWindowsMaxFilePathLimit);
                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return true;
            }
            
            // If no file grouping required or it's the first item in a list, then allocate the new structure
            if ((Cfi == null) || (MultipleEmailsTo == GroupingPDF.None))
            {
                // Allocate a new structure of converted file information to identify converted file(s)
                Cfi = new ConvertedFileInfo(newFilename,
                                            TargetFolder,
                                            TargetPortfolioFilename,
                                            MultipleEmailsTo);
                // The user's overwrite choice applies only to a single item or to grouped output.
                // Otherwise Overwrite is used; it is also the value kept when a preset folder
                // skipped the dialog.
                if ((ConvertedList.Count == 1) || (MultipleEmailsTo != GroupingPDF.None))
                    Cfi.FileExistAction = fileExistAction;
                else
                    Cfi.FileExistAction = FileExistAction.Overwrite;

                if (MultipleEmailsTo == GroupingPDF.AsPortfolio)
                {
                    // For a portfolio, the target is the portfolio file rather than the item's own
                    // PDF name.
                    Cfi.TargetFullName = System.IO.Path.Combine(Cfi.TargetFolder, TargetPortfolioFilename);
                }
            }
            else
            {
                // If not a first write then update the information that can be changed for the next file(s)
                if (MultipleEmailsTo == GroupingPDF.AsPortfolio)
                    Cfi.SourceFileName = newFilename;
            }

            // For example, in a list of 3 items only index 2 marks the end of the package.
            Cfi.IsLastInPackage = (index == ConvertedList.Count - 1);
            
            string extension = Path.GetExtension(GetSourceFileName(entity));
            // The extension is lowercased, for example ".DOCX" becomes ".docx".
            Cfi.TempFileExt = extension != null ? extension.ToLower() : string.Empty;

            // bResult is set only on success. The method still returns true after a failed
            // conversion, so the list keeps going.
            if (addinManager.ConvertDocumentToPDF(entity, Cfi))
            {
                targetPDFFullName = Path.Combine(TargetFolder, newFilename);
                bResult = true;
            }

            return true;
        }

        protected override bool ConvertListItemToPDF(object entity,
                                                     ConvertedFileInfo cfi,
                                                     out string targetPDFFullName)
        {
            // Returns an empty name and false, because this class converts in ConvertItem instead.
            targetPDFFullName = "";
            return false;
        }

        #region Private members

        private void Init(AddinManagerBase addinManager)
        {
            this.addinManager = addinManager;
        }

        #endregion
    }
}
