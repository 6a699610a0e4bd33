/*
 * Converts a list of items (open documents or file paths) into PDF one item at a time. Convert
 * runs the loop inside one CreatorBatch scope and calls the overridable ConvertItem for each item.
 * ConvertItem works out the target name, checks the path length, builds or reuses a shared
 * ConvertedFileInfo, and then starts the conversion. The target folder, portfolio name and
 * ConvertedFileInfo are kept from item to item, so the first item fixes where everything goes. The
 * grouping mode, copied from the settings, decides whether items become separate files, one file
 * or a portfolio; subclasses supply each item's source name, title and subject.
 */
namespace Welvitor.OfficeAddin.Net.Convertor
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Welvitor.PdfCommon.Net.Api.Creator;
    using Welvitor.OfficeAddin.Net.Utils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.Common.Enums;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.UI.Properties;
    using System.IO;

    /// <summary>
    /// The type parameter is the per-item handle: object for a document in ListOfDocumentConvertor,
    /// string for a file path in ListOfFileConvertor.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public abstract class ListConvertor<T>
    {
        // ListConvertor fields
        private List<T> convertedList;
        /// <summary>
        /// ConvertItem overwrites DocumentTitle and DocumentSubject for each item, so the settings
        /// instance the caller passed in is changed during conversion.
        /// </summary>
        private SettingsCreatePDF settingsCreatePDF;
        /// <summary>
        /// Null until the first item is processed. In separate-file mode it is rebuilt for every
        /// item; in the other modes it is reused, so all items share one target.
        /// </summary>
        private ConvertedFileInfo cfi;
        /// <summary>
        /// An empty folder means the first item asks the user. Once a dialog has set it, later
        /// items skip the dialog.
        /// </summary>
        private string targetFolder;
        /// <summary>
        /// Copied from settings.GroupingPDF at construction, so changing the settings afterwards
        /// does not change the mode used by this instance.
        /// </summary>
        private GroupingPDF multipleEmailsTo;
        /// <summary>
        /// Set only when the user picks a file name in portfolio mode; otherwise it stays empty.
        /// </summary>
        private string targetPortfolioFilename = string.Empty;

        // ListConvertor properties
        public SettingsCreatePDF SettingsCreatePDF
        {
            get { return settingsCreatePDF; }
        }

        public string TargetFolder
        {
            get { return targetFolder; }
            // The setter lets a subclass that overrides ConvertItem record the folder it obtained
            // from its own dialog.
            set { targetFolder = value; }
        }

        public GroupingPDF MultipleEmailsTo
        {
            get { return multipleEmailsTo; }
        }

        public string TargetPortfolioFilename
        {
            get { return targetPortfolioFilename; }
        }

        public ConvertedFileInfo Cfi
        {
            get { return cfi; }
            // The setter lets an overriding ConvertItem create the shared info or replace it.
            set { cfi = value; }
        }

        public List<T> ConvertedList
        {
            get  { return convertedList; }
        }

        //        
        // Constructor/Destructor
        //
        public ListConvertor(List<T> convertedList, SettingsCreatePDF settingsCreatePDF, string targetFolder)
        {
            InitListConvertor(convertedList, settingsCreatePDF, targetFolder);
        }

        public ListConvertor(List<T> convertedList, SettingsCreatePDF settingsCreatePDF)
        {
            // With an empty target folder, the first item prompts for a file or a folder.
            InitListConvertor(convertedList, settingsCreatePDF, string.Empty);
        }

        //        
        // Public methods
        //
        public List<string> Convert()
        {
            // ok, now do the real convertion
            List<string> targetFilenameList = new List<string>();

            // A null or empty list returns an empty result without showing any dialog.
            if (null == this.convertedList || 0 == this.convertedList.Count)
            {
                return targetFilenameList;
            }

            // The batch covers every item and the opening of the results, and is disposed once all
            // of that is finished.
            using (CreatorBatch batch = new CreatorBatch())
            {
                // Passed by ref to every ConvertItem call. ConvertItem only ever sets it to true,
                // so it records whether any item succeeded.
                bool bResult = false;

                for (int index = 0; index < this.convertedList.Count; index++)
                {
                    string targetPDFFilename;
                    // False means a dialog was cancelled or the folder was not accepted. The loop
                    // stops, but files already produced are still returned and may be opened. An
                    // item whose path is too long returns true with a null name and is skipped.
                    if (!ConvertItem(this.convertedList[index], index, ref bResult, out targetPDFFilename))
                    {
                        break;
                    }
                    // In single-file or portfolio mode every item reports the same combined
                    // target, so three sheets put into one portfolio yield a single entry.
                    if (!string.IsNullOrEmpty(targetPDFFilename) && !targetFilenameList.Contains(targetPDFFilename))
                    {
                        targetFilenameList.Add(targetPDFFilename);
                    }                                  
                }

                // Open created PDF file(s) if required
                if (bResult && settingsCreatePDF.OpenPDFFileAfterCreation)
                {
                    // One file opens without asking, several files need a Yes, and zero files open
                    // nothing.
                    bool open = (1 == targetFilenameList.Count);
                    if (targetFilenameList.Count > 1)
                    {
                        string msg = string.Format(Strings.Msg_Info_OpenMultipleFilesAfterCreation, targetFilenameList.Count);
                        open = (DialogResult.Yes == MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk));
                    }
                    if (open)
                    {
                        foreach (string pdfFile in targetFilenameList)
                        {
                            Utilities.OpenDocument(pdfFile);
                        }
                    }
                }
            }

            return targetFilenameList;
        }

        //        
        // Private methods
        //
        private void InitListConvertor(List<T> convertedList, SettingsCreatePDF settingsCreatePDF, string targetFolder)
        {
            // Only the list reference is stored, so changes the caller makes to the list later
            // affect the count checks used in ConvertItem.
            this.convertedList = convertedList;
            this.settingsCreatePDF = settingsCreatePDF;
            this.targetFolder = targetFolder;
            this.cfi = null;
            // Reads settingsCreatePDF.GroupingPDF, so the settings argument must not be null.
            this.multipleEmailsTo = this.settingsCreatePDF.GroupingPDF;
        }

        /// <summary>
        /// Returns false only to stop the remaining items. It returns true even when conversion
        /// failed or the path was too long; success is reported through bResult and
        /// targetPDFFullName.
        /// </summary>
        protected virtual bool ConvertItem(T entity, int index, ref bool bResult, out string targetPDFFullName)
        {
            targetPDFFullName = null;
            // file source name
            string sourceFileName = GetSourceFileName(entity);
            // target filename without extension
            string targetFilenameWithoutExt = Path.GetFileNameWithoutExtension(sourceFileName);
            // Starts as the source name with ".pdf" instead of its extension. Only the dialog
            // branch below replaces it.
            string PDFfilenameWithExt = targetFilenameWithoutExt + ".pdf";

            settingsCreatePDF.DocumentTitle = GetDocumentTitle(entity);
            settingsCreatePDF.DocumentSubject = GetDocumentSubject(entity);
            
            // get target directory name
            if (string.IsNullOrEmpty(this.targetFolder))
            {
                // A file dialog is shown when there is one item or when results are grouped into
                // one file or a portfolio. Separate-file mode with several items asks for a folder
                // instead. Because targetFolder is set afterwards, this prompt runs at most once
                // per list.
                if ((1 == this.convertedList.Count) || (this.multipleEmailsTo != GroupingPDF.CreateSeparatePdfFile))
                {
                    // Getting file name for 'save as' dialog:
                    // first PDF file/ only one PDF file in convertedList
                    PDFfilenameWithExt = FileUtilities.ChoosePDFFileName(settingsCreatePDF, sourceFileName);
                    if (string.IsNullOrEmpty(PDFfilenameWithExt))
                    {
                        return false;
                    }

                    if (this.multipleEmailsTo == GroupingPDF.CreatePortfolioFile)
                    {
                        // In portfolio mode the chosen name names the portfolio container, not the
                        // member.
                        this.targetPortfolioFilename = Path.GetFileName(PDFfilenameWithExt);
                    }

                    // if needed, separate the folder name and the filename
                    this.targetFolder = Path.GetDirectoryName(PDFfilenameWithExt);
                    // The folder is passed by ref, so validation can replace it with a different
                    // folder.
                    if (!FileUtilities.ValidateAccessibleDirectory(ref this.targetFolder, settingsCreatePDF, sourceFileName))
                    {
                        return false;
                    }

                    // In a portfolio each member keeps its source name. Choosing C:\Out\Bundle.pdf
                    // for Sales.xlsx gives folder C:\Out, portfolio Bundle.pdf and member
                    // Sales.pdf. In the other modes the chosen name is kept without its folder.
                    PDFfilenameWithExt = (this.multipleEmailsTo == GroupingPDF.CreatePortfolioFile) ? targetFilenameWithoutExt + ".pdf" : Path.GetFileName(PDFfilenameWithExt);
                }
                else
                {
                    // Getting folder name for 'save as' dialog:
                    // first one of a list of PDF files
                    this.targetFolder = FileUtilities.ChooseDirectoryName(settingsCreatePDF, sourceFileName);

                    // The empty check comes first and short-circuits, so validation never receives
                    // an empty folder from a cancelled dialog.
                    if (string.IsNullOrEmpty(this.targetFolder) || !FileUtilities.ValidateAccessibleDirectory(ref this.targetFolder, settingsCreatePDF, sourceFileName))
                    {
                        return false;
                    }
                }
            }

            // Check Windows Max File Path Limitation
            bool isLenValid = FileUtilities.ValidateFilePath(this.targetFolder, ref PDFfilenameWithExt, true);
            // The same name must also fit under the temp directory. Both checks take the name by
            // ref, so it can come back changed.
            isLenValid = isLenValid && FileUtilities.ValidateFilePath(FileUtilities.GetTempDirectoryPath(), ref PDFfilenameWithExt, true);
            if (!isLenValid)
            {
                // Only a single-item list shows the message. In a longer list the item is skipped
                // silently and the loop continues.
                if (1 == this.convertedList.Count)
                {
                    // one single document
                    string msg = string.Format(Strings.Msg_Error_ExceedingWindowsMaxFilePathLimit);
                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return true;
            }

            // get file and folder
            if ((null == this.cfi) || (this.multipleEmailsTo == GroupingPDF.CreateSeparatePdfFile))
            {
                this.cfi = new ConvertedFileInfo(PDFfilenameWithExt, this.targetFolder, this.targetPortfolioFilename, this.multipleEmailsTo);
                // Overwriting is allowed for a single item or for grouped output. For three files
                // in separate mode it is false; for one file it is true.
                this.cfi.OverwritePDF = (1 == this.convertedList.Count) || (GroupingPDF.CreateSeparatePdfFile != this.multipleEmailsTo);
                // Active portfolio file full name
                if (this.multipleEmailsTo == GroupingPDF.CreatePortfolioFile)
                {
                    // In portfolio mode the full target name points at the portfolio itself, not
                    // at the member PDF.
                    this.cfi.TargetFullName = Path.Combine(this.cfi.TargetFolder, this.targetPortfolioFilename);
                }
            }
            else if (this.multipleEmailsTo == GroupingPDF.CreatePortfolioFile)
            {
                // A reused portfolio info gets the current member's file name.
                this.cfi.SourceFileName = PDFfilenameWithExt;
            }

            // Flags the final item of the list. With Count 3, only index 2 gives true.
            this.cfi.IsLastInPackage = index == this.convertedList.Count - 1;
            string tmpExt = Path.GetExtension(GetSourceFileName(entity));
            // The source extension is lower-cased, so ".XLSX" becomes ".xlsx". A source with no
            // extension gives an empty string.
            this.cfi.TempFileExt = (null != tmpExt) ? tmpExt.ToLower() : string.Empty;

            // On success the subclass's out value is replaced by cfi.TargetFullName. In grouped
            // modes every item therefore reports the same combined file. A failed item reports
            // no name.
            if (ConvertListItemToPDF(entity, this.cfi, out targetPDFFullName))
            {
                targetPDFFullName = this.cfi.TargetFullName;
                bResult = true;
            }
            else
            {
                targetPDFFullName = null;
            }

            return true;
        }

        protected abstract string GetSourceFileName(T entity);
        protected abstract string GetDocumentTitle(T entity);
        protected abstract string GetDocumentSubject(T entity);

        // Inheritance classes must implement this method for convertion
        protected abstract bool ConvertListItemToPDF(T entity, ConvertedFileInfo cfi, out string targetPDFFullName);
    }

    /// <summary>
    /// Converts open document handles. The source name and title come from the add-in manager's
    /// ActiveDocumentFileName rather than from the entity. It overrides ConvertItem completely and
    /// calls ConvertDocumentToPDF directly.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ListOfDocumentConvertor : ListConvertor<object>
    {
        // fields
        private Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager;

        // constructor
        public ListOfDocumentConvertor(List<object> documentList, SettingsCreatePDF settingsCreatePDF, Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager, string targetFolder)
            : base(documentList, settingsCreatePDF, targetFolder)
        {
            Init(addinManager);
        }

        public ListOfDocumentConvertor(List<object> documentList, SettingsCreatePDF settingsCreatePDF, Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager)
            : base(documentList, settingsCreatePDF)
        {
            Init(addinManager);
        }

        // public methods
        protected override string GetSourceFileName(object entity)
        {
            // The entity is ignored, so every item in the list gets the active document's name.
            return addinManager.ActiveDocumentFileName;
        }

        protected override string GetDocumentTitle(object entity)
        {
            return string.Format(Strings.Msg_Info_DocumentCreatedFromFile, addinManager.ActiveDocumentFileName);
        }

        protected override string GetDocumentSubject(object entity)
        {
            return string.Empty;
        }

        /// <summary>
        /// Differs from the base version in several ways. The file dialog is used for one item or
        /// CreateSinglePdfFile only, not for portfolio mode. The folder is stored only after
        /// validation, and ".pdf" is appended unless the file dialog gave the name. Only the
        /// target folder's path length is checked.
        /// </summary>
        protected override bool ConvertItem(object entity, int index, ref bool bResult, out string targetPDFFullName)
        {
            targetPDFFullName = null;
            // file source name
            string sourceFileName = GetSourceFileName(entity);
            // target filename without extension
            string PDFfilenameWithExt = Path.GetFileNameWithoutExtension(sourceFileName);

            SettingsCreatePDF.DocumentTitle = GetDocumentTitle(entity);
            SettingsCreatePDF.DocumentSubject = GetDocumentSubject(entity);

            // get target directory name
            if (string.IsNullOrEmpty(this.TargetFolder))
            {
                string targetDir = "";
                if ((1 == this.ConvertedList.Count) || (this.MultipleEmailsTo == GroupingPDF.CreateSinglePdfFile))
                {
                    // Getting file name for 'save as' dialog:
                    // first PDF file/ only one PDF file in convertedList
                    PDFfilenameWithExt = FileUtilities.ChoosePDFFileName(SettingsCreatePDF, sourceFileName);
                    if (string.IsNullOrEmpty(PDFfilenameWithExt))
                    {
                        return false;
                    }

                    targetDir = Path.GetDirectoryName(PDFfilenameWithExt);
                    if (!FileUtilities.ValidateAccessibleDirectory(ref targetDir, this.SettingsCreatePDF, sourceFileName))
                    {
                        return false;
                    }

                    PDFfilenameWithExt = Path.GetFileName(PDFfilenameWithExt);
                }
                else
                {
                    // Getting folder name for 'save as' dialog:
                    // first one of a list of PDF files
                    targetDir = FileUtilities.ChooseDirectoryName(this.SettingsCreatePDF, PDFfilenameWithExt);

                    if (string.IsNullOrEmpty(targetDir))
                    {
                        return false;
                    }

                    // check accessible directory
                    if (!FileUtilities.ValidateAccessibleDirectory(ref targetDir, this.SettingsCreatePDF, sourceFileName))
                    {
                        return false;
                    }

                    // assemble the file path with extension
                    PDFfilenameWithExt += ".pdf";
                }

                // save the target folder
                this.TargetFolder = targetDir;
            }
            else
            {
                // assemble the file path with extension
                PDFfilenameWithExt += ".pdf";
            }

            // Check Windows Max File Path Limitation
            bool isLenValid = FileUtilities.ValidateFilePath(this.TargetFolder, ref PDFfilenameWithExt, true);
            if (!isLenValid)
            {
                if (1 == this.ConvertedList.Count)
                {
                    // one single document
                    string msg = string.Format(Strings.Msg_Error_ExceedingWindowsMaxFilePathLimit);
                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return true;
            }

            // get file and folder
            if ((null == this.Cfi) || (this.MultipleEmailsTo == GroupingPDF.CreateSeparatePdfFile))
            {
                this.Cfi = new ConvertedFileInfo(PDFfilenameWithExt, this.TargetFolder, this.TargetPortfolioFilename, this.MultipleEmailsTo);
                this.Cfi.OverwritePDF = (1 == this.ConvertedList.Count) || (GroupingPDF.CreateSeparatePdfFile != this.MultipleEmailsTo);
                // Active portfolio file full name
                if (this.MultipleEmailsTo == GroupingPDF.CreatePortfolioFile)
                {
                    this.Cfi.TargetFullName = Path.Combine(this.Cfi.TargetFolder, this.TargetPortfolioFilename);
                }
            }
            else if (this.MultipleEmailsTo == GroupingPDF.CreatePortfolioFile)
            {
                this.Cfi.SourceFileName = PDFfilenameWithExt;
            }

            this.Cfi.IsLastInPackage = index == this.ConvertedList.Count - 1;
            string tmpExt = Path.GetExtension(GetSourceFileName(entity));
            this.Cfi.TempFileExt = (null != tmpExt) ? tmpExt.ToLower() : string.Empty;

            // The reported path is folder plus item name, even in grouped modes; Convert removes
            // duplicates. A failed item reports no name, and bResult records whether any item
            // succeeded.
            if (this.addinManager.ConvertDocumentToPDF(entity, this.Cfi))
            {
                targetPDFFullName = Path.Combine(this.TargetFolder, PDFfilenameWithExt);
                bResult = true;
            }

            return true;
        }

        // dummy, will never be called
        protected override bool ConvertListItemToPDF(object entity, ConvertedFileInfo cfi, out string targetPDFFullName)
        {
            targetPDFFullName = "";
            return false;
        }

        // private methods
        private void Init(Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager)
        {
            this.addinManager = addinManager;
        }
    }

    /// <summary>
    /// Converts a list of file paths. It uses the base ConvertItem, and the per-file work happens
    /// in ConvertListItemToPDF.
    /// </summary>
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class ListOfFileConvertor : ListConvertor<string>
    {
        // private fields
        private Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager;

        // constructor
        public ListOfFileConvertor(List<string> fileList, SettingsCreatePDF settingsCreatePDF, Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager, string targetFolder)
            : base(fileList, settingsCreatePDF, targetFolder)
        {
            Init(addinManager);
        }
        
        public ListOfFileConvertor(List<string> fileList, SettingsCreatePDF settingsCreatePDF, Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager)
            : base(fileList, settingsCreatePDF)
        {
            Init(addinManager);
        }

        // Public methods
        protected override string GetSourceFileName(string entity)
        {
            // The path itself is the source name.
            return entity;
        }

        protected override string GetDocumentTitle(string entity)
        {
            return string.Format(Strings.Msg_Info_DocumentCreatedFromFile, entity);
        }

        protected override string GetDocumentSubject(string entity)
        {
            return string.Empty;
        }

        protected override bool ConvertListItemToPDF(string entity, ConvertedFileInfo cfi, out string targetPDFFullName)
        {
            bool result = true;
            // The extension is taken from the lower-cased path, so C:\A\B.XLS gives ".xls".
            string fileExt = Path.GetExtension(GetSourceFileName(entity).ToLower());

            // is the file extension in the list of allowable extensions?
            bool isAllowableFileExt = this.addinManager.AllowableExtToCreatePDF(fileExt);

            // convert file to pdf
            if (isAllowableFileExt)
            {
                result = this.addinManager.ConvertFileToPDF(entity, cfi);
                targetPDFFullName = cfi.TargetFullName;
            }
            else
            {
                // For an extension that is not allowed, no conversion runs and the result stays
                // true. The base ConvertItem then replaces this value with cfi.TargetFullName.
                targetPDFFullName = this.GetSourceFileName(entity);
            }

            // False only when ConvertFileToPDF reports failure.
            return result;
        }

        // Private methods
        private void Init(Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase addinManager)
        {
            this.addinManager = addinManager;
        }
    }
}
