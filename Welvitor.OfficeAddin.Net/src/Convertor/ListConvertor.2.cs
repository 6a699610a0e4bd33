/*
 * Converts a list of items to PDF one at a time and leaves the per-item work to subclasses through
 * the abstract members. Convert walks the list and calls ConvertItem for each item. When there is
 * no target folder, the first item asks the user for a file or folder, and that choice is kept in
 * targetFolder for later items. One ConvertedFileInfo is shared across items when grouping is on
 * and rebuilt for each item otherwise. Convert collects the distinct target names and may open
 * them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using System.IO;

namespace Welvitor.OfficeAddin.Net.Convertor
{
    [ComVisible(false), ClassInterface(ClassInterfaceType.None)]
    public abstract class ListConvertor<T>
    {
        /// <summary>
        /// Set only when grouping as a portfolio, to the file name part of the path the user
        /// picked; it names the combined PDF.
        /// </summary>
        private string targetPortfolioFilename = string.Empty;

        #region Constructors/Init

        public ListConvertor(List<T> convertedList, SettingsCreatePDF settingsCreatePDF, string targetFolder)
        {
            InitListConvertor(convertedList, settingsCreatePDF, targetFolder);
        }

        /// <summary>
        /// An empty target folder makes the first converted item ask the user where to save.
        /// </summary>
        public ListConvertor(List<T> convertedList, SettingsCreatePDF settingsCreatePDF)
        {
            InitListConvertor(convertedList, settingsCreatePDF, string.Empty);
        }

        #endregion
        #region Properties
        public SettingsCreatePDF SettingsCreatePDF
        {
            get
            {
                return settingsCreatePDF;
            }
        }

        /// <summary>
        /// Setting a non-empty folder before Convert skips the save dialogs in ConvertItem, which
        /// also overwrites this value with the user's choice.
        /// </summary>
        public string TargetFolder
        {
            get
            {
                return targetFolder;
            }
            set
            {
                targetFolder = value;
            }
        }

        public GroupingPDF MultipleEmailsTo
        {
            get
            {
                return multipleEmailsTo;
            }
        }

        public string TargetPortfolioFilename
        {
            get
            {
                return targetPortfolioFilename;
            }
        }

        public ConvertedFileInfo Cfi
        {
            get
            {
                return cfi;
            }
            set
            {
                cfi = value;
            }
        }

        public List<T> ConvertedList
        {
            get
            {
                return convertedList;
            }
        }
        
        #endregion
        #region Methods

        public List<string> Convert()
        {
            List<string> result = new List<string>();

            // If the file lists is null or empty - nothing to convert, exit
            if (convertedList == null || convertedList.Count == 0)
                return result;

            using (ConverterBatch converterBatch = new ConverterBatch())
            {
                bool bExit = false;

                for (int i = 0; i < convertedList.Count; i++)
                {
                    string targetPDFFullName;

                    // A false result stops the loop, for example when the user cancels a dialog.
                    // Skipped or failed items still return true, so the loop goes on. bExit
                    // becomes true once any item converts.
                    if (!ConvertItem(convertedList[i], i, ref bExit, out targetPDFFullName))
                        break;

                    // Grouped items can report the same target, as in a portfolio, where
                    // cfi.TargetFullName is set once. That name is added only once, so three items
                    // in one portfolio give one entry.
                    if (!string.IsNullOrEmpty(targetPDFFullName) && !result.Contains(targetPDFFullName))
                        result.Add(targetPDFFullName);
                }

                if (bExit && settingsCreatePDF.OpenPDFFileAfterCreation)
                {
                    // One file opens without asking, and more than one asks the user first. When
                    // the list is empty, bExit stays false, so nothing opens.
                    bool bYes = (result.Count == 1);
                    if (result.Count > 1)
                    {
                        string msg = string.Format(Strings.Msg_Info_OpenMultipleFilesAfterCreation, result.Count);
                        bYes = DialogResult.Yes == MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    }

                    if (bYes)
                    {
                        foreach (string targetPDFFile in result)
                        {
                            Utilities.OpenDocument(targetPDFFile);
                        }
                    }
                }
            }
            return result;
        } // Convert

        #endregion
        #region Private members

        private void InitListConvertor(List<T> convertedList, SettingsCreatePDF settingsCreatePDF, string targetFolder)
        {
            this.convertedList = convertedList;
            this.settingsCreatePDF = settingsCreatePDF;
            this.targetFolder = targetFolder;

            Cfi = null;
            // The grouping mode is copied once here, so later changes to the settings do not
            // affect this convertor.
            multipleEmailsTo = this.settingsCreatePDF.GroupingPDF;
        }

        protected virtual bool ConvertItem(T entity, int index, ref bool bResult, out string targetPDFFullName)
        {
            targetPDFFullName = null;
            string sourceFileName = GetSourceFileName(entity);
            // For a source such as C:\Data\Report.xlsx this gives Report and a default fileName of
            // Report.pdf.
            string newFilename = Path.GetFileNameWithoutExtension(sourceFileName);
            string fileName = newFilename + ".pdf";
            // Generate title and subject
            settingsCreatePDF.DocumentTitle = GetDocumentTitle(entity);
            settingsCreatePDF.DocumentSubject = GetDocumentSubject(entity);

            FileExistAction fileExistAction = FileExistAction.Overwrite;

            // Once a folder is chosen it stays in targetFolder, so later items skip this branch.
            if (string.IsNullOrEmpty(targetFolder))
            {
                // If multiple items are in a list for Group into single PDF option, then ask user for a file name
                if (convertedList.Count == 1 || (multipleEmailsTo != GroupingPDF.None))
                {
                    // Get the target PDF file path and name
                    fileName = FileUtilities.ChoosePDFFileName(settingsCreatePDF, sourceFileName, out fileExistAction);
                    if (string.IsNullOrEmpty(fileName))
                        return false;

                    if (multipleEmailsTo == GroupingPDF.AsPortfolio)
                        targetPortfolioFilename = Path.GetFileName(fileName);

                    targetFolder = Path.GetDirectoryName(fileName);

                    if (!FileUtilities.ValidateAccessibleDirectory(ref targetFolder, settingsCreatePDF, sourceFileName))
                        return false;

                    // For a portfolio the chosen name belongs to the package, so each item keeps
                    // its own source-based name, such as Report.pdf.
                    if (multipleEmailsTo == GroupingPDF.AsPortfolio)
                        fileName = newFilename + ".pdf";
                    else
                        fileName = Path.GetFileName(fileName);
                }
                else
                {
                    // Let user select the target directory for PDF file(s)
                    targetFolder = FileUtilities.ChooseDirectoryName(settingsCreatePDF, sourceFileName);
                    if (string.IsNullOrEmpty(targetFolder) || !FileUtilities.ValidateAccessibleDirectory(ref targetFolder, settingsCreatePDF, sourceFileName))
                        return false;
                }
            }

            // The name must fit both in the target folder and in the temp folder, and
            // ValidateFilePath takes fileName by ref.
            bool isValidPath = FileUtilities.ValidateFilePath(targetFolder, ref fileName, true)
                            && FileUtilities.ValidateFilePath(FileUtilities.GetTempDirectoryPath(), ref fileName, true);
            if (!isValidPath)
            {
                if (convertedList.Count == 1)
                {
                    string msg = string.Format(Strings.Msg_Error_ExceedingWindowsMaxFilePathLimit);
                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Returning true skips only this item and lets the loop go on; the message appears
                // only for a single-item list.
                return true;
            }

            // If no file grouping required or it's the first item in a list, then allocate the new structure
            if ((cfi == null) || (multipleEmailsTo == GroupingPDF.None))
            {
                // Allocate a new structure of converted file information to identify converted file(s)
                cfi = new ConvertedFileInfo(fileName,
                                            targetFolder,
                                            targetPortfolioFilename,
                                            multipleEmailsTo);
                // The dialog's choice about an existing file applies when the user picked a file
                // name; a pick of only a folder uses Overwrite.
                if ((convertedList.Count == 1) || (multipleEmailsTo != GroupingPDF.None))
                    cfi.FileExistAction = fileExistAction;
                else
                    cfi.FileExistAction = FileExistAction.Overwrite;

                if (multipleEmailsTo == GroupingPDF.AsPortfolio)
                {
                    // Every item of a portfolio points at the one package path, for example the
                    // chosen folder plus Pack.pdf.
                    cfi.TargetFullName = System.IO.Path.Combine(cfi.TargetFolder, targetPortfolioFilename);
                }
            }
            else
            {
                // If not a first write then update the information that can be changed for the next file(s)
                if (multipleEmailsTo == GroupingPDF.AsPortfolio)
                    cfi.SourceFileName = fileName;
            }

            // In a list of three, only the item at index 2 is marked last.
            cfi.IsLastInPackage = (index == convertedList.Count - 1);

            string extension = Path.GetExtension(GetSourceFileName(entity));
            // Lowercased, so Report.XLSX gives .xlsx.
            cfi.TempFileExt = extension != null ? extension.ToLower() : string.Empty;

            if (ConvertListItemToPDF(entity, cfi, out targetPDFFullName))
            {
                // The reported name comes from cfi, not from the subclass's out value, so grouped
                // items report the shared target.
                targetPDFFullName = cfi.TargetFullName;
                bResult = true;
            }
            else
                targetPDFFullName = null;
            // True even when conversion failed, so one failed item does not stop the rest of the
            // list.
            return true;
        }

        protected abstract string GetSourceFileName(T entity);
        protected abstract string GetDocumentTitle(T entity);
        protected abstract string GetDocumentSubject(T entity);
        protected abstract string GetDocumentHyperlinkBase(T entity);
        protected abstract bool ConvertListItemToPDF(T entity, ConvertedFileInfo cfi, out string targetPDFFullName);

        #endregion
        #region Data

        private List<T> convertedList;
        private SettingsCreatePDF settingsCreatePDF;
        private ConvertedFileInfo cfi;
        private GroupingPDF multipleEmailsTo;
        /// <summary>
        /// Empty means no target has been chosen yet, which makes ConvertItem ask the user.
        /// </summary>
        private string targetFolder;

        #endregion
    }
}
