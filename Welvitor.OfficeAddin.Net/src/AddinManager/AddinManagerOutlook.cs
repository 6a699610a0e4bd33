/*
 * Converts whatever the user has chosen in the mail client (selected items, a whole folder,
 * highlighted message text or attachments) into PDF files, and turns saved mail, calendar and
 * contact files into HTML through OpenDocument. CreatePDF checks that an explorer selection or an
 * inspector item exists, then dispatches on the configured PDFDataSource to a helper that gathers
 * the elements and passes them, together with this manager, to a list convertor. The public
 * per-element methods each follow the same path: save into a temporary file described by a
 * ConvertedFileInfo, convert that file to a temporary PDF, move it to the target and delete the
 * temporary folder. When several emails go into one output, only the element marked last in the
 * package finishes that path. Temporary source files are queued on the shared oDeletingThread,
 * which runs from construction until Release stops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;

using NetOffice.MSHTMLApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Convertor;
using Welvitor.OfficeAddin.Net.Convertor.MSOutlook;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Wrappers.ComUtils;
using Welvitor.OfficeAddin.Net.Wrappers;
using Welvitor.OfficeAddin.Net.UI;
using Connect = Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.UI.Win32Forms;
using Properties = Welvitor.OfficeAddin.Net.UI.Properties;

using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.OfficeAddin.Net.AddinManager
{

    /// <summary>
    /// Addin Manager class for Outlook
    /// </summary>
    public class AddinManagerOutlook: AddinManagerBase
    {
        #region Private member       
        /// <summary>
        /// Name of the ini file that backs SettingsIniFile; the storage built from it feeds the
        /// SettingsOutlook object that every conversion path reads.
        /// </summary>
        private const string WelvitorOutlookAddinIni = "WelvitorOutlookAddin.ini";
        /// <summary>
        /// COM reference that OutlookItem_CloseEvent releases and clears when an item closes.
        /// </summary>
        private object externalOutlookItem;
        #endregion

        #region Public members
        /// <summary>
        /// Background worker that receives temporary file names through AddFileName, so they are
        /// deleted later rather than inline; it is created once in the constructor and stopped by
        /// Release.
        /// </summary>
        public WorkerThread oDeletingThread;
        #endregion

        #region Constructor and public methods
        /// <summary>
        /// Builds the Outlook-specific settings and the deletion worker on top of the base manager
        /// set up by the base constructor.
        /// </summary>
        public AddinManagerOutlook(Connect.ConnectBase theAddin)
            : base(theAddin)
        {
            // The storage must exist before SettingsOutlook is built, because SettingsOutlook
            // takes it as its backing store.
            SettingsCreatePDFStorage = new SettingsIniFile(WelvitorOutlookAddinIni);
            SettingsCreatePDF = new SettingsOutlook(SettingsCreatePDFStorage);

            CaptionDialog = "Welvitor Pro Outlook Addin";

            oDeletingThread = new WorkerThread(true);
        }

        /// <summary>
        /// Asks the deletion worker to stop; the worker is created only in the constructor, so it
        /// is not restarted after this call.
        /// </summary>
        public void Release()
        {
            oDeletingThread.RequestStop();
        }

        /// <summary>
        /// Overridden CreatePDF.
        /// Depends on Settings Create PDF Data Source and selected item
        /// convert the current emails, attachment, source (folder) to PDF
        /// </summary>
        /// <returns></returns>
        public override bool CreatePDF()
        {
            using (var stackTracer = new StackTracer("CreatePDF"))
            {
                // A false result from the base check aborts before any explorer or inspector is
                // touched.
                if (!base.CreatePDF())
                    return false;

                var Explorer = (ConnectBase as Connect.ConnectOutlook).ActiveExplorer;
                var Inspector = (ConnectBase as Connect.ConnectOutlook).GetActiveInspector();
                // Three cases reject the call: an explorer whose selection is empty, no explorer
                // and an inspector without a current item, or neither window. An explorer with at
                // least one selected item passes even if no inspector is open.
                if ((null != Explorer && null != Explorer.Selection && Explorer.Selection.Count == 0) ||
                    (null == Explorer && null != Inspector && null == Inspector.CurrentItem) ||
                    (null == Explorer && null == Inspector))
                        return false;
                
                try
                {
                    // Any PDFDataSource value not listed here falls through without converting
                    // anything, and the method still returns true.
                    switch (SettingsCreatePDF.PDFDataSource)
                    {
                        case PDFDataSource.Email:
                            ConvertSelectedEmailsToPDF();
                            break;
                        case PDFDataSource.Folder:
                            ConvertSelectedFolderToPDF();
                            break;
                        case PDFDataSource.Text:
                            ConvertSelectedTextToPDF();
                            break;
                        case PDFDataSource.AttachmentsInEmails:
                            ConvertAttachmentsInSelectedEmailsToPDF();
                            break;
                        case PDFDataSource.AttachmentSelection:
                            ConvertAttachmentSelectionToPDF();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Produces the generic error text, two line breaks, then the exception
                    // message, e.g. "Error occurred" + NewLine + NewLine + "Access denied".
                    string ErrorMessage = string.Format("{0}{1}{1}{2}",
                                                        Properties.Strings.Msg_Error_ErrorOccured,
                                                        Environment.NewLine,
                                                        ex.Message
                                                        );
                    // The user sees only the short message; the full exception with stack trace
                    // goes to the trace log, and false tells the caller the conversion failed.
                    MessageBox.Show(ErrorMessage, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Overriden CreatePDFAndAttach()
        /// </summary>
        /// <returns></returns>
        public override bool CreatePDFAndAttach()
        {
            // Lets the user pick any files, converts them into a fresh temporary directory,
            // attaches the resulting PDFs to the open message and removes that directory.
            using (var stackTracer = new StackTracer("CreatePDFAndAttach"))
            {
                try
                {
                    if (!base.CreatePDFAndAttach())
                        return false;

                    // The dialog starts with an empty initial directory and a catch-all pattern;
                    // cancelling gives an empty list, so nothing happens and true is still
                    // returned.
                    List<string> fileList =
                        new List<string>(FileUtilities.ChooseFileInOpenFileDialog(
                            SettingsCreatePDF,
                            String.Empty,
                            "*.*",
                            Properties.Strings.Dlg_ChooseFileInOpenFileDialog_Filter)
                            );

                    if (fileList.Count > 0)
                    {
                        // The PDFs live in this directory only until they are attached; it is
                        // deleted also when converting or attaching throws.
                        string tempDirectory = FileUtilities.CreateTempDirectory();
                        try
                        {
                            List<string> pdfFileList = CreatePDF(fileList, tempDirectory, true);

                            AttachToEmail(pdfFileList);
                        }
                        finally
                        {
                            Directory.Delete(tempDirectory, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when an inspector shows an item or the explorer has at least one selected item; any
        /// exception from the COM calls is turned into false.
        /// </summary>
        public override bool ActiveDocumentExists()
        {
            try
            {
                var Explorer = (ConnectBase as Connect.ConnectOutlook).ActiveExplorer;
                var Inspector = (ConnectBase as Connect.ConnectOutlook).GetActiveInspector();

                return (null != Inspector && null != Inspector.CurrentItem) ||
                    (null != Explorer && null != Explorer.Selection && Explorer.Selection.Count > 0);
            }
            catch (Exception)
            {
                //OC-535: It looks like NetOffice adapter does not swallow pipe busy exceptions
                //Lets catch this here, the UI will just not see this and user won't see an error.
                return false;
            }
        }

        /// <summary>
        /// The main method to convert an Outlook Item to PDF (Email, Folder, Attachment ...)
        /// </summary>
        /// <param name="Item">Outlook object to be converted</param>
        /// <param name="cfi">Information about the file being converted</param>
        /// <returns></returns>
        public bool ConvertOutlookItemToPDF(object Item, ConvertedFileInfo cfi)
        {
            // The value returned tells the caller whether to continue with the next item, so false
            // stops a loop after a failed save or conversion.
            bool result = false;

            // Invalid input returns before the try block, so the cleanup in finally does not run
            // and no temporary folder is touched.
            if (cfi == null || Item == null)
                return false;

            try
            {
                //Step 1: Save the item to a temporary msg file (tempfilepath)
                if (!SaveItemToTempFile(Item, cfi))
                    return false;

                //Step 2: Convert that temporary msg file (tempfilepath) to PDF (pdfpath)
                if (!ConvertTempFileToPDF(cfi))
                    return false;

                //Step 3: Move the temporary pdf file (pdfpath) to the target pdf-file
                if (cfi.MultipleEmailsTo == GroupingPDF.SeparatePDF || cfi.MultipleEmailsTo != GroupingPDF.SeparatePDF && cfi.IsLastInPackage)
                {
                    cfi.MoveTempPDFToTargetPDF();
                }

                result = true;
            }
            finally
            {
                // Cleanup uses the same condition as the move, and finally runs even after an
                // early return, so in separate mode the temporary folder is removed whether or not
                // the conversion succeeded.
                if (cfi.MultipleEmailsTo == GroupingPDF.SeparatePDF ||
                    cfi.MultipleEmailsTo != GroupingPDF.SeparatePDF && cfi.IsLastInPackage)
                {
                    // Package output has its own portfolio working directory, which is removed
                    // alongside the normal temporary folder only for the last package element.
                    if (GroupingPDF.PackagePDF == cfi.MultipleEmailsTo)
                        Directory.Delete(Path.GetDirectoryName(cfi.TargetTempPortfolioFileName), true);

                    Directory.Delete(cfi.TempFolder, true);
                }
            }

            //Return whether have to continue with the loop
            return result;
        }

        /// <summary>
        /// Converts only the highlighted part of a message; the HTML editor is tried before the
        /// Word editor, and if neither document is available nothing is saved before conversion is
        /// attempted. Unlike whole items, the result is moved to the target at once, with no
        /// package grouping.
        /// </summary>
        public bool ConvertMailItemSelectionToPDF(MailItem mailItem, ConvertedFileInfo cfi)
        {
            bool result = false;

            if (cfi == null || null == mailItem)
                return false;

            try
            {
                if (null != (ConnectBase as Connect.ConnectOutlook).HTMLEditorDoc)
                {
                    //HTML Editor
                    HTMLDocument doc = (ConnectBase as Connect.ConnectOutlook).HTMLEditorDoc;
                    // The current selection is cast to a text range; if it is not one, the cast
                    // gives null and SaveSelectionToTempFile returns false.
                    IHTMLTxtRange textRange = doc.selection.createRange() as IHTMLTxtRange;
                    if (!SaveSelectionToTempFile(mailItem, textRange, cfi))
                        return false;
                }
                else if (null != (ConnectBase as Connect.ConnectOutlook).WordEditorDoc)
                {
                    //Word Editor
                    NetOffice.WordApi.Document wordEditorDoc = (ConnectBase as Connect.ConnectOutlook).WordEditorDoc;
                    // The Word editor's live selection is passed on and copied into a separate
                    // document there.
                    if (!SaveSelectionToTempFile(wordEditorDoc.Application.Selection, cfi))
                        return false;
                }

                if (!ConvertTempFileToPDF(cfi))
                    return false;

                cfi.MoveTempPDFToTargetPDF();
                result = true;
            }
            finally
            {
                // The temporary folder is removed on every exit of the try block, including the
                // early returns above.
                Directory.Delete(cfi.TempFolder, true);
            }

            return result;
        }

        /// <summary>
        /// Saves an attachment, converts it when its extension is allowed, then finalises the
        /// target for separate output or the last element of a package. Errors during cleanup are
        /// only traced so they do not hide the conversion result.
        /// </summary>
        public bool ConvertAttachmentToPDF(Attachment attachment, ConvertedFileInfo cfi)
        {
            bool result = false;

            if (cfi == null || null == attachment)
                return false;

            try
            {
                // A save that failed has shown its error; the attachment counts as not converted.
                if (!SaveAttachmentToTempFile(attachment, cfi))
                    return false;
                // The name is lowercased before taking the extension, e.g. "Report.DOCX" gives
                // ".docx", so the allow-list check is case-insensitive.
                string ext = Path.GetExtension(cfi.TempFullName.ToLower());
                // Short-circuit: an extension that cannot be converted skips ConvertTempFileToPDF
                // and still yields true, so the loop goes on to the next attachment.
                result = (!AllowableExtToCreatePDF(ext) || ConvertTempFileToPDF(cfi));
            }
            finally
            {
                //delete the temporary file (unencrypted file)
                oDeletingThread.AddFileName(cfi.OutlookTempFileName);

                try
                {
                    if (cfi.MultipleEmailsTo == GroupingPDF.SeparatePDF ||
                        cfi.MultipleEmailsTo != GroupingPDF.SeparatePDF && cfi.IsLastInPackage)
                    {
                        // The move replaces an existing file at the target path only when a new
                        // PDF was made, so a failed conversion leaves that file in place.
                        cfi.MoveTempPDFToTargetPDF();
                        Directory.Delete(cfi.TempFolder, true);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Error deleting file/folder: " + ex.Message);
                }
            }

            //Return whether have to continue with the loop
            return result;
        }

        /// <summary>
        /// Gets current active or selected mail item
        /// </summary>
        /// <returns>Returns current active/selected mail item or "null" value if it is not exists</returns>
        public MailItem GetActiveMailItem()
        {
            // Prefers the item open in an inspector when the explorer is not focused; otherwise
            // takes the first item of the explorer selection. A non-mail item gives null through
            // the as cast, and any failure (no explorer, empty selection) is swallowed and also
            // gives null.
            MailItem mailItem = null;

            var Inspector = (ConnectBase as Connect.ConnectOutlook).GetActiveInspector();
            
            /// in case when "Active Explorer" is not in focus, e.g.: 
            ///   - Active window is a "Task" or "Email" Inspector and "Email Selection" is active in a ribbon
            ///   
            if (!(ConnectBase as Connect.ConnectOutlook).IsActiveExplorerInFocus &&
                (null != Inspector && Inspector.CurrentItem is MailItem))
            {
                mailItem = Inspector.CurrentItem as MailItem;
            }
            else
            {
                try
                {
                    // The selection collection is 1-based, so index 1 is the first selected item.
                    Selection selection = (ConnectBase as Connect.ConnectOutlook).ActiveExplorer.Selection;
                    //The collection index is 1-based not 0-based
                    mailItem = selection[1] as MailItem;
                }
                catch
                {
                }                
            }

            return mailItem;
        }

        /// <summary>
        /// Check if current active mail or selected in "Outlook Explorer" item is plain/html text or not
        /// </summary>
        /// <returns></returns>
        public ResultIsSelectedText IsActiveMailItemTextSelected()
        {
            // Returns NoSelection when an editor exists but nothing is highlighted, NotSupported
            // when neither editor document is available or reading the selection throws, and
            // ExistsSelection otherwise.
            try
            {
                if (null != (ConnectBase as Connect.ConnectOutlook).HTMLEditorDoc)
                {
                    //HTML Editor
                    HTMLDocument doc = (ConnectBase as Connect.ConnectOutlook).HTMLEditorDoc;
                    IHTMLTxtRange textRange = doc.selection.createRange() as IHTMLTxtRange;
                    // Empty range text means only a caret; a null range makes this access throw,
                    // which the catch reports as NotSupported.
                    if (string.IsNullOrEmpty(textRange.text))
                        return ResultIsSelectedText.NoSelection;
                }
                else if (null != (ConnectBase as Connect.ConnectOutlook).WordEditorDoc)
                {
                    //Word Editor HTML Doc
                    NetOffice.WordApi.Document wordEditorDoc = (ConnectBase as Connect.ConnectOutlook).WordEditorDoc;
                    // Equal start and end positions mean a caret with no highlighted text, e.g.
                    // Start 10 and End 10; Start 10 and End 25 counts as a selection.
                    bool isWordEditorHTMLSelected = null != wordEditorDoc.Application.Selection && wordEditorDoc.Application.Selection.Start != wordEditorDoc.Application.Selection.End;

                    if (!isWordEditorHTMLSelected)
                        return ResultIsSelectedText.NoSelection;
                }
                else
                    return ResultIsSelectedText.NotSupported;
            }
            catch
            {
                return ResultIsSelectedText.NotSupported;
            }

            return ResultIsSelectedText.ExistsSelection;
        }

        /// <summary>
        /// Reads the Attachments property by reflection so any item type can be checked; a value
        /// that is not an Attachments collection becomes null through the as cast and the result is
        /// false. It returns true at the first attachment that IsEmbeddedAttachment rejects, and
        /// the using blocks dispose each wrapper even on that early return.
        /// </summary>
        private bool HasNonEmbeddedAttachement(object OutlookItem)
        {
            if (OutlookItem != null)
            {
                using (var autoReleaseNetOfficeAttachments = new AutoReleaseNetOffice<Attachments>( ObjectReflection.GetPropertyValue(OutlookItem, "Attachments") as Attachments ))
                {
                    if ((null != autoReleaseNetOfficeAttachments.NetOfficeObject) && (autoReleaseNetOfficeAttachments.NetOfficeObject.Count > 0))
                    {
                        // Counts down from Count to 1, e.g. with 3 attachments it checks indexes
                        // 3, 2 and 1.
                        for (int nAttachement = autoReleaseNetOfficeAttachments.NetOfficeObject.Count; nAttachement > 0; nAttachement--)
                        {
                            //The collection index is 1-based not 0-based
                            using (var autoReleaseNetOfficeAttachment = new AutoReleaseNetOffice<Attachment>(autoReleaseNetOfficeAttachments.NetOfficeObject[nAttachement]))
                            {
                                if (!IsEmbeddedAttachment(autoReleaseNetOfficeAttachment.NetOfficeObject))
                                    return true;
                            }

                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks that selected item (Email) has attachments 
        /// (some attachments or embedded pictures (are shown in preview field) will not be considered as an attachment)
        /// </summary>
        /// <returns></returns>
        public bool IsExistsAttachments()
        {
            // Checks the selection without showing the "nothing selected" message, and scans every
            // selected item even after one with attachments is found.
            bool bResult = false;

            try
            {
                // A null list means nothing was selected, so the result stays false.
                List<Object> itemList = GetOutlookSelectedItemList(false);

                if(itemList != null)
                {
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        // Each item is wrapped so its wrapper is disposed after the check.
                        using (var item = new AutoReleaseNetOffice<Object>( itemList[i] ))
                        {
                            if (HasNonEmbeddedAttachement(item.NetOfficeObject))
                                bResult = true;
                        }
                    }

                    itemList.Clear();
                    itemList = null;
                }

            }
            catch 
            {
                //OC-535: It looks like NetOffice adapter does not swallow pipe busy exceptions
                //Lets catch this here, the UI will just not see this and user won't see an error.
            }
     
            return bResult;
        }

        /// <summary>
        /// Check that selected item is a "Folder"
        /// </summary>
        /// <returns></returns>
        public bool IsSelectedFolder()
        {
            // True whenever the explorer reports a current folder; a missing explorer throws on
            // access and the catch returns false.
            try
            {
                if (null != (ConnectBase as Connect.ConnectOutlook).ActiveExplorer.CurrentFolder)
                    return true;                
            }
            catch
            {
                //OC-535: It looks like NetOffice adapter does not swallow pipe busy exceptions
                //Lets catch this here, the UI will just not see this and user won't see an error.
                return false;
            }

            return false;
        }
        #endregion

        #region Protected methods
        
        /// <summary>
        /// Load specific setting to Options group in Settings Pane
        /// </summary>
        /// <param name="settingsPane">Settings Pane</param>
        protected override void LoadSpecificSettings(SettingsPane settingsPane)
        {
            // The Outlook-only options group works on the same SettingsOutlook object the
            // conversions read, so changes in the pane reach the next conversion.
            SettingsGroupOutlook groupOutlook = new SettingsGroupOutlook(SettingsCreatePDF as SettingsOutlook);

            //sett options separate/join multiple emails to PDF
            groupOutlook.EnableMultipleEmailToOptions((ConnectBase as Connect.ConnectOutlook).GetEnabledMultipleEmail());

            settingsPane.AddControl(groupOutlook);
        }

        /// <summary>
        /// Copies the Outlook settings onto the PDF creator as native variant booleans;
        /// ConvertLinks drives both link detection and bookmark creation, and EmbedAttachments
        /// drives attaching the original.
        /// </summary>
        protected override void ApplySpecificSettings(Welvitor.PdfCommon.Net.Interfaces.Creator.OfficeCreatorBase pdfCreator)
        {
            var settings = SettingsCreatePDF as SettingsOutlook;
            pdfCreator.DetectLinks = settings.ConvertLinks ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.CreateBookmarks = settings.ConvertLinks ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.AttachOriginal = settings.EmbedAttachments ? NativeVariantBoolean.True : NativeVariantBoolean.False;
        }

        /// <summary>
        /// Attach the files to an email
        /// </summary>
        /// <param name="fileList">List of file name to be attached</param>
        protected override void AttachToEmail(List<string> fileList)
        {
            // The target is the item in the application's active inspector; if that item is not a
            // MailItem, the as cast passes null to every per-file call.
            var mailItem = (ConnectBase as Connect.ConnectOutlook).OutlookApplication.ActiveInspector().CurrentItem as MailItem;
            foreach (string fileName in fileList)
            {
                AttachToEmail(fileName, mailItem);                
            }            
        }
        #endregion        
        
        #region Public override methods
        
        /// <summary>
        /// Overridden method
        /// </summary>
        /// <param name="xmlFileName"></param>
        /// <param name="optionFileName"></param>
        /// <returns></returns>
        public override long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            // Returns E_FAIL whatever the arguments, so callers learn that no pre-processing
            // information is produced.
            return Connect.ConnectBase.E_FAIL;
        }

        /// <summary>
        /// Open file in Outlook and save it as HTML
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns>Returns the name of the saved HTML file or an empty string</returns>
        public override object OpenDocument(string sFileName)
        {
            // Opens a saved file through a chain of fallbacks: open as a shared item, then create
            // from template, then open as a shared folder (a calendar folder is exported as a
            // daily-schedule iCal item), and for .ics files finally rewrite the file and open it
            // again. The first object obtained is saved as HTML beside the source, and the source
            // file is queued for deletion.
            string strHtmlFileName = string.Empty;
            
            using (var stackTracer = new StackTracer("AddinManagerOutlook::OpenDocument", sFileName))
            {
                try
                {
                    // The output name is built from the source's base name and folder, taken
                    // before the file is opened.
                    string path = Path.GetFileNameWithoutExtension(sFileName);
                    string pathDir = Path.GetDirectoryName(sFileName);
                    if (!string.IsNullOrEmpty(sFileName))
                    {
                        object oItem = null;

                        var mapiNamespace = (ConnectBase as Connect.ConnectOutlook).OutlookApplication.GetNamespace("MAPI");

                        try
                        {
                            try
                            {
                                // Failure here is only traced, so the template route below still
                                // gets a chance.
                                oItem = mapiNamespace.OpenSharedItem(sFileName);
                            }
                            catch (Exception ex)
                            {
                                Tracer.Instance.TraceWL3("Failed OpenSharedItem (try CreateItemFromTemplate): {0}", ex.ToString());
                            }

                            if (null == oItem)
                            {
                                // A throw from this second attempt lands in the outer catch,
                                // leaving oItem null for the folder route.
                                oItem = (ConnectBase as Connect.ConnectOutlook).OutlookApplication.CreateItemFromTemplate(sFileName);
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracer.Instance.TraceWL3("Failed OpenSharedItem (try OpenSharedFolder): {0}", ex.ToString());
                        }

                        if (null == oItem)
                        {
                            try
                            {
                                // Only the file name is given; the remaining optional arguments
                                // are passed as Type.Missing.
                                oItem = mapiNamespace.OpenSharedFolder(sFileName, Type.Missing, Type.Missing, Type.Missing);
                                if (oItem is Folder)
                                {
                                    // A calendar folder is replaced by the mail item produced by
                                    // forwarding it as iCal in daily-schedule format, so the HTML
                                    // step below works on that item rather than on the folder.
                                    oItem = (oItem as Folder).GetCalendarExporter().ForwardAsICal(NetOffice.OutlookApi.Enums.OlCalendarMailFormat.olCalendarMailFormatDailySchedule);
                                }
                            }
                            catch (Exception ex)
                            {
                                Tracer.Instance.TraceWL3("Failed OpenSharedFolder (try open calendar as Appointment): {0}", ex.ToString());
                            }

                            // The extension is compared in lower case, so "invite.ICS" also takes
                            // this route.
                            if (null == oItem && Path.GetExtension(sFileName).ToLower() == ".ics")
                            {
                                //Opening this ICS file as addin crashes, opening file as outlook AppointmentItem
                                string Text = File.ReadAllText(sFileName);
                                // "METHOD:PUBLISH" is matched in any case, and the rest of the text
                                // is kept as it is; the extra property line goes before every
                                // occurrence, and the rewritten text overwrites the original file
                                // before it is opened again.
                                Text = Regex.Replace(Text, "METHOD:PUBLISH",
                                    "X-MS-OLK-FORCEINSPECTOROPEN:TRUE\r\n$0", RegexOptions.IgnoreCase);

                                File.WriteAllText(sFileName, Text);
                                oItem = mapiNamespace.OpenSharedItem(sFileName);
                            }
                        }

                        if (null != oItem)
                        {
                            //The Item has been opened successfully
                            Type typeOutlookItem = oItem.GetType();
                            // The runtime class name of the opened object is added to the name,
                            // e.g. C:\in\invite.msg opened as an object of class MailItem becomes
                            // C:\in\invite_MailItem.html.
                            path = path + "_" + typeOutlookItem.Name + ".html";
                            path = Path.Combine(pathDir, path);

                            // Only a successful save sets the returned name; otherwise the empty
                            // string tells the caller nothing was produced.
                            if (SaveOutlookItem(oItem, path))
                            {
                                strHtmlFileName = path;
                            }
                        }
                        else
                        {
                            Tracer.Instance.TraceWL3("Failed create outlook from file: {0}", sFileName);
                        }
                    }
                    // The source file is queued for deletion whenever no exception occurred, even
                    // if it could not be opened or saved.
                    oDeletingThread.AddFileName(sFileName);
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    strHtmlFileName = string.Empty;
                }
            }

            return strHtmlFileName;
        }

        /// <summary>
        /// Releases the held COM reference, then runs a collection, waits for finalizers and
        /// collects again so objects freed by the finalizers are also reclaimed. Cancel is never
        /// set, so the close goes ahead, and every exception is swallowed.
        /// </summary>
        private void OutlookItem_CloseEvent(ref bool Cancel)
        {
            //At this point the code can not even deal with a vbObjectError nor HRESULT match.
            try
            {
                if (null != externalOutlookItem)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(externalOutlookItem);
                    externalOutlookItem = null;
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                }
            }
            catch
            {
            }
        }

        public override object OpenDocument(string[] inFileNames)
        {
            string[] Result = { string.Empty, string.Empty };
            using (StackTracer tracer = new StackTracer("AddinManagerOutlook::OpenDocument", inFileNames))
            {
                try
                {
                    if (inFileNames.Length > 0)
                    {
                        string inFileName = inFileNames[0];
                        string sFileTitle = Path.GetFileNameWithoutExtension(inFileName);
                        string sFileDir = Path.GetDirectoryName(inFileName);

                        if (!string.IsNullOrEmpty(inFileName))
                        {
                            object oItem = null;
                            var nameSpace = ((ConnectOutlook)ConnectBase).OutlookApplication.GetNamespace("MAPI");

                            try
                            {
                                try
                                {
                                    /*OpenSharedItem throws exception for *.msg files without shared address book*/
                                    oItem = nameSpace.OpenSharedItem(inFileName);
                                }
                                catch (Exception e)
                                {
                                    Tracer.Instance.TraceWL3("Failed OpenSharedItem (try CreateItemFromTemplate): {0}", e.ToString());
                                }

                                if (null == oItem)
                                {
                                    oItem = ((ConnectOutlook)ConnectBase).OutlookApplication.CreateItemFromTemplate(inFileName);
                                }
                            }
                            catch (Exception e)
                            {
                                Tracer.Instance.TraceWL3("Failed OpenSharedItem (try OpenSharedFolder): {0}", e.ToString());
                            }

                            if (null == oItem)
                            {
                                try
                                {
                                    oItem = nameSpace.OpenSharedFolder(inFileName,Type.Missing,Type.Missing,Type.Missing);
                                    if (oItem is Folder)
                                    {
                                        oItem = (oItem as Folder).GetCalendarExporter().ForwardAsICal(OlCalendarMailFormat.olCalendarMailFormatDailySchedule);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Tracer.Instance.TraceWL3("Failed OpenSharedFolder (try open calendar as Appointment): {0}", e.ToString());
                                }


                                // trying to fix the icalendar file to condition "X-MS-OLK-FORCEINSPECTOROPEN:TRUE"
                                if (null == oItem && ".ics" == Path.GetExtension(inFileName).ToLower())
                                {
                                    string input = File.ReadAllText(inFileName);
                                    input = input.ToUpper();
                                    input = input.Replace("METHOD:PUBLISH", "X-MS-OLK-FORCEINSPECTOROPEN:TRUE\r\nMETHOD:PUBLISH");
                                    File.WriteAllText(inFileName, input);

                                    oItem = nameSpace.OpenSharedItem(inFileName);
                                }
                                
                            }

                            if (null != oItem)
                            {
                                Type typeOutlookItem = oItem.GetType();
                                try
                                {
                                    if ((inFileNames.Length > 1) && Directory.Exists(inFileNames[1]) && (null != oItem as NetOffice.COMObject))
                                    {
                                        List<Attachment> atts = GetAttachmentsFromItem(oItem);
                                        List<string> list = new List<string>();
                                        foreach (Attachment att in atts)
                                        {
                                            string attPath = GetAttachmentSavePath(inFileNames[1], att.FileName);
                                            if (null == attPath)
                                            {
                                                Tracer.Instance.TraceWL3("Skipped attachment with invalid file name: {0}", att.FileName);
                                                continue;
                                            }
                                            att.SaveAsFile(attPath);
                                            list.Add(Path.GetFileName(attPath));
                                        }
                                        Result[1] = string.Join("|", list.ToArray());
                                    }
                                }
                                catch (Exception)
                                {
                                    Tracer.Instance.TraceWL3("Failed extract attachments from file: {0}", inFileName);
                                }

                                try
                                {
                                    sFileTitle = sFileTitle + "_" + typeOutlookItem.Name + ".html";
                                    sFileTitle = Path.Combine(sFileDir, sFileTitle);
                                    if (SaveOutlookItem(oItem, sFileTitle))
                                    {
                                        Result[0] = sFileTitle;
                                    }
                                }
                                finally // logic without "finally" can be cause incorrect deletation of the file and exception into desktop
                                {
                                    CloseOutlookItem(oItem);
                                }
                            }
                            else
                            {
                                Tracer.Instance.TraceWL3("Failed create html document from file: {0}", inFileName);
                            }
                        }

                        oDeletingThread.AddFileName(inFileName);
                    }
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    Result[1] = string.Empty;
                }
            }
            return Result;
        }

        /// <summary>
        /// Overridden PutOptionSpecific
        /// </summary>
        /// <param name="Option"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public override bool PutOptionSpecific(int Option, object Value)
        {
            // Accepts only the three Outlook-specific options; any other option number returns
            // false, so the caller knows it was not handled here.
            using (var stackTracer = new StackTracer("AddinManagerOutlook::PutOptionSpecific", Option, Value))
            {
                try
                {

                    switch ((Options)Option)
                    {
                        // Outlook specific Options
                        case Options.PropertyEmbedAttachments:
                            (SettingsCreatePDF as SettingsOutlook).EmbedAttachments = (bool)Value;
                            break;
                        case Options.PropertyGroupingPDF:
                            (SettingsCreatePDF as SettingsOutlook).GroupingPDF = (GroupingPDF)System.Enum.ToObject(typeof(GroupingPDF), Value);
                            break;
                        //Hide toolbar option
                        case Options.PropertyToolBarVisible:
                            (SettingsCreatePDF as SettingsOutlook).ToolBarVisible = (bool)Value;
                            break;
                        default:
                            return false;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Save Outlook item to a HTML file.
        /// </summary>
        /// <param name="oItem">Outlook item</param>
        /// <param name="strFileName">HTM file name which needs to be save</param>
        /// <returns>True if success. Otherwise returns false</returns>
        private bool SaveOutlookItem(object oItem, string strFileName)
        {
            // Uses reflection to call SaveAs as HTML, then Close with discard, then Dispose on
            // whatever object type was opened. A throw from Close or Dispose reaches the outer
            // catch and turns the result to false even after a successful save.
            bool bResult = false;

            if (string.IsNullOrEmpty(strFileName))
                return false;

            try
            {   
                Type typeOutlookItem = oItem.GetType();
                // Looked up by exact parameter types; if the type has no such overload the result
                // stays false, but the item is still closed and disposed.
                MethodInfo mi = typeOutlookItem.GetMethod("SaveAs", new Type[] { typeof(string), typeof(NetOffice.OutlookApi.Enums.OlSaveAsType) });

                //Save as HTML
                if (null != mi)
                {
                    try
                    {
                        mi.Invoke(oItem, new object[] { strFileName, NetOffice.OutlookApi.Enums.OlSaveAsType.olHTML });
                        bResult = true;
                    }
                    catch (Exception)
                    {
                        Tracer.Instance.TraceWL3("Failed SaveAs ({0}, OlSaveAsType.olHTML)", strFileName);
                        bResult = false;
                    }
                }

                //Close the item
                MethodInfo mi1 = typeOutlookItem.GetMethod("Close");
                if (null != mi1)
                {
                    mi1.Invoke(oItem, new object[] { NetOffice.OutlookApi.Enums.OlInspectorClose.olDiscard });
                }

                //Try to dispose the item
                MethodInfo mi2 = typeOutlookItem.GetMethod("Dispose", new Type[] { });
                if (null != mi2)
                {   
                    mi2.Invoke(oItem, null);
                }

                oItem = null;
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: SaveOutlookItem {0}", ex.Message);
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Convert Email or multiple email items to PDF according to selection in Outlook Explorer
        /// </summary>
        private void ConvertSelectedEmailsToPDF()
        {
            // A null list means nothing was selected and the user has already been told, so
            // nothing more happens here.
            List<object> Items = GetOutlookSelectedItemList();
            if (null != Items)
            {
                new ListOfItemConvertor(Items, SettingsCreatePDF, this)
                    .Convert();
            }
        }

        /// <summary>
        /// Convert current folder to PDF according to selection in Outlook Explorer
        /// </summary>
        private void ConvertSelectedFolderToPDF()
        {
            // Converts every item of the explorer's current folder after the user confirms; an
            // empty folder returns without any message.
            MAPIFolder folder = (ConnectBase as Connect.ConnectOutlook).ActiveExplorer.CurrentFolder;
            NetOffice.OutlookApi.Items items = folder.Items;

            //Check that folder had items ...
            if (0 == items.Count)
                return;

            //Ask for confirm if "big" message will be showed
            if (MessageBox.Show(string.Format(Properties.Strings.Msg_Info_ConvertSelectedFolderToPDF, items.Count, folder.Name),
                                Properties.Strings.Msg_Info_ConfirmToCreatePDFFiles,
                                MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            // Enumerates the whole folder into a list before conversion starts.
            new ListOfItemConvertor(new List<object>(items), SettingsCreatePDF, this)
                .Convert();
        }

        /// <summary>
        /// Convert selected in Outlook Explorer email test to PDF
        /// </summary>
        private void ConvertSelectedTextToPDF()
        {
            // Text is converted only when a highlighted selection exists; for NoSelection and
            // NotSupported the user gets different messages.
            ResultIsSelectedText res = IsActiveMailItemTextSelected();
            if (ResultIsSelectedText.ExistsSelection == res)
            {
                // GetActiveMailItem can return null, in which case the one-element list holds
                // null.
                new ListOfMailItemConvertor(new List<MailItem>() { GetActiveMailItem() }, SettingsCreatePDF, this)
                    .Convert();
            }
            else
            {
                string Msg = string.Empty;
                if (ResultIsSelectedText.NoSelection == res)
                    Msg = string.Format(Properties.Strings.Msg_Info_SelectTextOnEmailToCreatePDF);
                else
                    Msg = string.Format(Properties.Strings.Msg_Info_SelectTextOnEmailNoSupportedToCreatePDF);

                MessageBox.Show(Msg,
                                Properties.Strings.AddinFriendlyName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                (ConnectBase as Connect.ConnectOutlook).InvalidateRibbon();
            }
        }
                
        /// <summary>
        /// Convert attachments in all selected in Outlook Explorer emails to PDF
        /// </summary>
        private void ConvertAttachmentsInSelectedEmailsToPDF()
        {
            // Collects the non-embedded attachments of all selected items and converts them as one
            // list.
            new ListOfAttachmentConvertor(GetListOfSelectedItemsAttachments(), SettingsCreatePDF, this)
                .Convert();
        }

        private void ConvertAttachmentSelectionToPDF()
        {
            // Converts the attachments currently selected in the reading view, as reported by the
            // connector.
            new ListOfAttachmentConvertor(new List<Attachment>((ConnectBase as Connect.ConnectOutlook).AttachmentSelection), SettingsCreatePDF, this)
                .Convert();
        }       

        /// <summary>
        /// Get selected in Outlook Explorer list of Item
        /// </summary>
        /// <param name="bShowErrorMessage">Show a message when nothing is selected</param>
        /// <returns>List of selected Outlook.Items</returns>
        private List<object> GetOutlookSelectedItemList(bool bShowErrorMessage = true)
        {

            // An inspector item wins when the explorer is not focused, and it is added even if
            // null; otherwise the explorer selection is copied. A missing explorer returns null
            // without any message.
            List<object> itemList = new List<object>();

            try
            {
                var Explorer = (ConnectBase as Connect.ConnectOutlook).ActiveExplorer;
                var Inspector = (ConnectBase as Connect.ConnectOutlook).GetActiveInspector();

                /// in case when "Active Explorer" is not in focus, e.g.: 
                ///   - Active window is a "Task" or "Email" Inspector and "Email Selection" is active in a ribbon
                ///   
                if ((null != Inspector) && (!(ConnectBase as Connect.ConnectOutlook).IsActiveExplorerInFocus))
                {
                    itemList.Add(Inspector.CurrentItem);                    
                }
                else
                {
                    if (null != Explorer)
                    {
                        // AddRange enumerates the selection into the list before the wrapper is
                        // disposed, so the items stay available afterwards.
                        using (var NetOfficeSelection = new AutoReleaseNetOffice<Selection>(Explorer.Selection))
                        {
                            itemList.AddRange(NetOfficeSelection.NetOfficeObject);
                        }
                    }
                    else
                    {
                        return null;
                    }        
                }
                
            }
            catch
            { }

            if (itemList.Count == 0)
            {
                if (bShowErrorMessage)
                {
                    string Msg = string.Format(Properties.Strings.Msg_Info_SelectAnEmailToCreatePDF);
                    MessageBox.Show(Msg,
                                    Properties.Strings.AddinFriendlyName,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                }
                // Callers test for null rather than for an empty list.
                itemList = null;
            }

            return itemList;
        }

        /// <summary>
        /// Determine whether an attachment is just an embedded picture or not 
        /// </summary>
        /// <param name="attachment">Outlook attachement</param>
        /// <returns></returns>
        private bool IsEmbeddedAttachment(Attachment attachment)
        {
            // First reads an attachment property through the property accessor and treats the
            // value 4 as embedded; any other readable value returns false without further checks.
            // Only when reading or casting throws does it fall back to looking for "cid:" plus the
            // file name in the parent's HTML body, ignoring case.
            object propHideAttachmentObj;

            try
            {
                propHideAttachmentObj = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003");

                //The value is OL_ATT_EMBEDDED_ITEM = 4
                return 4 == (int)propHideAttachmentObj;
            }
            catch (Exception)
            {
            }

            try
            {
                string sHTML = ObjectReflection.GetPropertyValue( attachment.Parent,
                    "HTMLBody") as string;
                // e.g. FileName "image001.png" with a body containing src="cid:image001.png@x"
                // counts as embedded; a parent without an HTML body returns false.
                return null != sHTML && sHTML.ToLower().Contains(("cid:" + attachment.FileName).ToLower());
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Get all selected in Outlook Explorer Outlook.Attachments
        /// </summary>
        /// <returns>List of Outlook.Attachments</returns>
        private List<Attachment> GetListOfSelectedItemsAttachments()
        {
            // Walks each selected item's attachments from last to first and keeps those not judged
            // embedded, so indexes 1..3 enter the list as 3, 2, 1.
            List<Attachment> attachmentsToConvert = new List<Attachment>();

            List<object> listOfItems = GetOutlookSelectedItemList();
            if (listOfItems != null)
            {
                for (int i = 0; i < listOfItems.Count; i++)
                {
                    // Reflection lets any item type contribute; a value that is not an Attachments
                    // collection becomes null and the item is skipped.
                    Attachments attachementsOnItem = ObjectReflection.GetPropertyValue(listOfItems[i],"Attachments") as Attachments;

                    if (null != attachementsOnItem)
                    {
                        for (int j = attachementsOnItem.Count; j > 0; j--)
                        {
                            //The collection index is 1-based not 0-based
                            if (!IsEmbeddedAttachment(attachementsOnItem[j]))
                                attachmentsToConvert.Add(attachementsOnItem[j]);
                        }  
                    }                  
                }
            }

            return attachmentsToConvert;
        }

        /// <summary>
        /// Save Word Selection to a temporary file
        /// </summary>
        /// <param name="selection">Word Selection</param>
        /// <returns></returns>
        private bool SaveSelectionToTempFile(NetOffice.WordApi.Selection selection, ConvertedFileInfo cfi)
        {
            // Copies the Word selection through the clipboard into a new hidden Word instance,
            // aligns line spacing with the source, and saves it in the default document format.
            // The user's clipboard content is replaced by the copy.
            using (var stackTracer = new StackTracer("SaveSelectionToTempFile", selection, cfi))
            {
                if (null == selection || null == cfi)
                {
                    Tracer.Instance.TraceWL3("SaveSelectionToTempFile failed: no Selection or invalid target name");
                    return false;
                }

                // The extension is set before TempFullName is read for saving, so the temporary
                // name carries the default document format of the running version.
                cfi.TempFileExt = FileUtilities.GetDefaultFormatDoc(ConnectBase.ApplicationVersion);

                NetOffice.WordApi.Application application = null;
                NetOffice.WordApi.Document document = null;
                try
                {
                    // Add
                    application = new NetOffice.WordApi.Application();
                    // Alerts are turned off so the hidden instance does not block on a dialog.
                    application.DisplayAlerts = NetOffice.WordApi.Enums.WdAlertLevel.wdAlertsNone;
                    application.Visible = false; //DEBUG

                    document = application.Documents.Add();

                    // Insert
                    selection.Copy();
                    application.Selection.Paste();
                    application.ActiveDocument.Select();
                    // Line spacing is taken from the source selection after the whole new document
                    // is selected.
                    application.Selection.ParagraphFormat.LineSpacing = selection.ParagraphFormat.LineSpacing;
                    application.Selection.ParagraphFormat.LineUnitBefore = 0.01f;
                    application.Selection.ParagraphFormat.LineUnitAfter = 0.01f;


                    // Save AS
                    document.SaveAs(cfi.TempFullName, NetOffice.WordApi.Enums.WdSaveFormat.wdFormatDocumentDefault);
                }
                catch (Exception ex)
                {
                    string ErrorMessage = string.Format("{0}{1}{1}{2}",
                                                        Properties.Strings.Msg_Error_ErrorOccured,
                                                        Environment.NewLine,
                                                        ex.Message
                                                        );

                    MessageBox.Show(ErrorMessage, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
                finally
                {
                    // The document and the hidden application are closed on every exit, including
                    // the error return.
                    ExtensionMethods.DocumentExt.CloseDoc(document);
                    ExtensionMethods.ApplicationExt.CloseApp(application);
                }
            }

            return true;
        }
        
        /// <summary>
        /// Save Selection to a temporary file
        /// </summary>
        /// <param name="mailItem">General Mail Item to use as a template for temporary html file</param>
        /// <param name="range">Selection</param>
        /// <returns>True if the selection has been saved</returns>
        private bool SaveSelectionToTempFile(MailItem mailItem, IHTMLTxtRange range, ConvertedFileInfo cfi)
        {
            // Builds an HTML file from the whole message, replacing the body contents with the
            // selected HTML while keeping the body tags, then saves the message attachments beside
            // it.
            using (var stackTracer = new StackTracer("SaveHTMLSelectionToTempFile", range, cfi))
            {
                if (null == range || null == cfi)
                    return false;

                // The extension is set before TempFullName is used below.
                cfi.TempFileExt = ".html";

                try
                {
                    // The pattern takes a "<body>" tag with or without attributes; Singleline lets the
                    // lazy match span lines up to the first closing tag. Dollar signs are doubled so
                    // the selection is inserted literally, e.g. "Price $5" stays "Price $5".
                    string strHTML = Regex.Replace(mailItem.HTMLBody,
                                                   "(<body[^>]*>)(.*?)(<\\/body>)",
                                                   "$1" + (range.htmlText ?? string.Empty).Replace("$", "$$") + "$3",
                                                   RegexOptions.IgnoreCase | RegexOptions.Singleline
                                                   );

                    FileStream oFs = new FileStream(cfi.TempFullName, FileMode.OpenOrCreate, FileAccess.Write);
                    StreamWriter oFSW = new StreamWriter(oFs);
                    oFSW.Write(strHTML);
                    oFSW.Close();

                    // Each attachment is saved under its own name in the temporary folder, but
                    // only when the resolved path stays inside that folder.
                    foreach (Attachment item in mailItem.Attachments)
                    {
                        //Save with direct name
                        string attachmentPath = Path.GetFullPath(Path.Combine(cfi.TempFolder ?? string.Empty, item.FileName));
                        // A name such as "..\x.png" resolves outside the folder and is skipped
                        // with a trace entry.
                        if (IsPathInsideFolder(attachmentPath, cfi.TempFolder))
                            item.SaveAsFile(attachmentPath);
                        else
                            Tracer.Instance.TraceWL3("Skipped attachment with invalid file name: {0}", item.FileName);
                    }
                }
                catch (Exception ex)
                {
                    string ErrorMessage = string.Format("{0}{1}{1}{2}",
                                                        Properties.Strings.Msg_Error_ErrorOccured,
                                                        Environment.NewLine,
                                                        ex.Message
                                                        );
                    MessageBox.Show(ErrorMessage, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Checks that a full path lies inside the given folder
        /// </summary>
        private static bool IsPathInsideFolder(string fullPath, string folder)
        {
            // A null or empty folder means the current directory; the separator is appended so
            // "C:\Temp\a" does not also accept "C:\Temp\ab\x", while "C:\Temp\a\img.png" passes.
            // The comparison ignores case.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Save attachments to a temporary file
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="cfi">Information about the file being converted</param>
        /// <returns></returns>
        private bool SaveAttachmentToTempFile(Attachment attachment, ConvertedFileInfo cfi)
        {
            // Records the temporary name before saving, so the caller's cleanup can queue that
            // file for deletion even when the save fails.
            using (var stackTracer = new StackTracer("SaveAttachmentToTempFile", attachment, cfi))
            {
                if (null == attachment || null == cfi)
                    return false;

                cfi.OutlookTempFileName = cfi.TempFullName;

                try
                {
                    attachment.SaveAsFile(cfi.TempFullName);
                }
                catch (Exception ex)
                {
                    string ErrorMessage = string.Format("{0}{1}{1}{2}",
                                                        Properties.Strings.Msg_Error_ErrorOccured,
                                                        Environment.NewLine,
                                                        ex.Message
                                                        );
                    MessageBox.Show(ErrorMessage, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Save Outlook item to temporary file
        /// </summary>
        /// <param name="Item">Outlook item</param>
        /// <returns></returns>
        public bool SaveItemToTempFile(object Item, ConvertedFileInfo cfi)
        {
            // Picks the save format from the item type and the matching extension before
            // TempFullName is read, so contacts become ".vcf" files and everything else ".msg".
            using (var stackTracer = new StackTracer("SaveItemToTempFile", Item, cfi))
            {
                if (Item == null || cfi == null)
                    return false;

                try
                {
                    var saveType = DetectSaveAsType(Item);
                    cfi.TempFileExt = saveType == NetOffice.OutlookApi.Enums.OlSaveAsType.olVCard ? ".vcf" : ".msg";
                    // SaveAs is called by reflection with an explicit signature, so any item type
                    // exposing that overload can be saved.
                    ObjectReflection.InvokeMethod(Item, "SaveAs", new object[] { cfi.TempFullName, saveType }, new Type[] { typeof(string), typeof(NetOffice.OutlookApi.Enums.OlSaveAsType) });
                    
                    Tracer.Instance.TraceWL3("OutlookItem.SaveAs({0}, {1})", cfi.TempFullName, cfi.TempFileExt);                    
                }
                catch (Exception ex)
                {
                    string ErrorMessage = string.Format("{0}{1}{1}{2}",
                                                        Properties.Strings.Msg_Error_ErrorOccured,
                                                        Environment.NewLine,
                                                        ex.Message
                                                        );
                    MessageBox.Show(ErrorMessage, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the MSG format for every item type except ContactItem, which gets vCard; null
        /// and unrecognised types also get MSG.
        /// </summary>
        static public NetOffice.OutlookApi.Enums.OlSaveAsType DetectSaveAsType(object ItemObject)
        {
            NetOffice.OutlookApi.Enums.OlSaveAsType outputFormat = NetOffice.OutlookApi.Enums.OlSaveAsType.olMSG;
            if (null != ItemObject)
            {
                if (ItemObject is NetOffice.OutlookApi.MailItem)
                {
                    outputFormat = NetOffice.OutlookApi.Enums.OlSaveAsType.olMSG;
                }
                else if (ItemObject is NetOffice.OutlookApi.AppointmentItem)
                {
                    outputFormat = NetOffice.OutlookApi.Enums.OlSaveAsType.olMSG;
                }
                else if (ItemObject is NetOffice.OutlookApi.MeetingItem)
                {
                    outputFormat = NetOffice.OutlookApi.Enums.OlSaveAsType.olMSG;
                }
                else if (ItemObject is NetOffice.OutlookApi.ContactItem)
                {
                    outputFormat = NetOffice.OutlookApi.Enums.OlSaveAsType.olVCard;
                }
                else if (ItemObject is NetOffice.OutlookApi.TaskItem)
                {
                    //Necessary to overcome Microsoft defect where-by the Task item is not printed
                    outputFormat = NetOffice.OutlookApi.Enums.OlSaveAsType.olMSG;
                }
            }
            return outputFormat;
        }

        private bool CloseOutlookItem(object item)
        {
            bool res = false;

            try
            {
                Type typeItem = item.GetType();
                System.Reflection.MethodInfo mi = typeItem.GetMethod("Close");
                if (mi != null)
                {
                    mi.Invoke(item, new object[] { OlInspectorClose.olDiscard });
                    res = true;
                }

                // Disposable objects need to be disposed
                System.Reflection.MethodInfo mid = typeItem.GetMethod("Dispose", System.Type.EmptyTypes);
                if (mid != null)
                {
                    mid.Invoke(item, null);
                }
                
                item = null;
            }
            catch (Exception e)
            {
                Tracer.Instance.TraceWL3("Exception: CloseOutlookItem {0}", e.Message);
                res = false;
            }

            return res;
        }

        private List<Attachment> GetAttachmentsFromItem(object item)
        {
            List<Attachment> listOfAttachments = new List<Attachment>();

            Attachments attachments = ObjectReflection.GetPropertyValue(item, "Attachments") as Attachments;
            if (null != attachments)
            {
                for (int nAttachment = attachments.Count; nAttachment > 0; nAttachment--)
                {
                    if (!IsEmbeddedAttachment(attachments[nAttachment]))
                    {
                        listOfAttachments.Add(attachments[nAttachment]);
                    }
                }
            }
            return listOfAttachments;
        }

        private static string GetAttachmentSavePath(string folder, string fileName)
        {
            string name = Path.GetFileName(fileName ?? string.Empty);
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
            {
                return null;
            }
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        #endregion        
    }
}
