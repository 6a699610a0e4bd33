/*
 * Drives PDF creation for Word documents and mirrors the PowerPoint manager in shape. The
 * constructor builds the INI-backed SettingsWord object, and that settings object is shared by the
 * settings pane, the converter settings and the page-size scan. CreatePDF dispatches on the
 * configured data source. The active-document path saves the document, records its custom page
 * sizes into the settings, and hands the raw COM document to a ListOfDocumentConvertor. The e-mail
 * path builds the PDF in a temporary folder, attaches it and then deletes the folder.
 * GeneratePreProcessInfoSharp runs a background Process over the Word application and turns its
 * dialog result into a numeric code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using NetOffice.WordApi;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Convertor;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Processing;
using Welvitor.OfficeAddin.Net.UI.Win32Forms;
using NetOffice.WordApi.Enums;
using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.PdfCommon.Net.Enums.Creator;
using Welvitor.Swig.Net;

using ExtensionMethods;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    public class AddinManagerWord : AddinManagerBase
    {
        private const string WelvitorWordAddinIni = "WelvitorWordAddin.ini";

        public AddinManagerWord(ConnectBase connectBase) : base(connectBase)
        {
            // The INI storage must exist first, because the SettingsWord created next is built
            // over it.
            SettingsCreatePDFStorage = new SettingsIniFile(WelvitorWordAddinIni);
            SettingsCreatePDF = new SettingsWord(SettingsCreatePDFStorage);
            CaptionDialog = "Welvitor Pro Word Addin";

        }

        #region Override
        public override bool CreatePDF()
        {
            using (new StackTracer("CreatePDF"))
            {
                // When the base checks fail, nothing is converted and the event at the end is not
                // raised.
                if (!base.CreatePDF())
                    return false;
                try
                {
                    // Only DocumentFile and Selection are handled. Any other data source converts
                    // nothing, but still reaches the event and returns true.
                    switch (SettingsCreatePDF.PDFDataSource)
                    {
                        case Common.Enums.PDFDataSource.DocumentFile:
                            ConvertActiveDocumentToPDF();
                            break;
                        
                        case Common.Enums.PDFDataSource.Selection:
                            ConvertSelectedTextToPDF();
                            break;
                    }
                }
                catch (Exception e)
                {

                    // The message is the generic error text, then a blank line ({1} is used
                    // twice), then the exception message. The full exception text goes only to the
                    // trace.
                    var message = string.Format("{0}{1}{1}{2}",
                                               Welvitor.OfficeAddin.Net.UI.Properties.Strings.
                                                   Msg_Error_ErrorOccured,
                                               Environment.NewLine, e.Message);
                    MessageBox.Show(message, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    return false;
                }
            }
            // Reached after any run without an exception, including a declined save, because
            // ConvertActiveDocumentToPDF then simply does nothing.
            RaiseKissEventByName(new CreatorIdentification(),
                                         "ProWordAddinPDFCreated");
            return true;
        }

        public override bool CreatePDFAndAttach()
        {
            using (new StackTracer("CreatePDFAndAttach"))
            {
                // Unlike CreatePDF, this path shows no message box. Any exception, including one
                // from the base check, is only traced and reported as false.
                try
                {
                    if (!base.CreatePDFAndAttach())
                        return false;

                    var activeDocumentFile = GetActiveDocument();
                    if (activeDocumentFile != null)
                    {
                        // The PDF is written into a new temporary directory rather than the
                        // configured target folder. The returned names are what AttachToEmail
                        // receives.
                        string st = Welvitor.OfficeAddin.Net.Utils.FileUtilities.CreateTempDirectory();
                        List<object> docList = new List<object>();
                        docList.Add(activeDocumentFile);
                        try
                        {
                            var createdPdfNames = CreatePDF(docList, st,true);
                            AttachToEmail(createdPdfNames);
                        }
                        finally
                        {
                            // The recursive delete removes the folder together with the generated
                            // PDF, also when creating or attaching failed.
                            System.IO.Directory.Delete(st, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    return false;
                }
            }
            return true;
        }
        protected override void LoadSpecificSettings(SettingsPane settingsPane)
        {
            // The group receives the same SettingsWord instance that the rest of this class reads
            // and writes.
            var swg = new SettingsGroupWord((SettingsWord) SettingsCreatePDF);
            settingsPane.AddControl(swg);
        }


        protected override void ApplySpecificSettings(IConverterSettings pdfCreatorSettings)
        {
            // Only converter settings that report the WORD provider type are touched; any other
            // type is left as it is.
            var isWordSettings = pdfCreatorSettings.SettingsType() == CPrintProviderType.WORD;
            if (isWordSettings)
            {
                // Cast to ms word settings using swig api cast  
                var msWordSettings = SWIG_ConverterSettingsCaster.CastWord(pdfCreatorSettings);
                var sourceWordSettings = SettingsCreatePDF as SettingsWord;
                if (msWordSettings != null && sourceWordSettings != null)
                {
                    // ConvertLinks drives the link flag and ConvertHeadingStylesToBookmarks drives
                    // the bookmark flag. If either cast gave null, neither flag is set.
                    msWordSettings.SetLinks(sourceWordSettings.ConvertLinks);
                    msWordSettings.SetBookmarks(sourceWordSettings.ConvertHeadingStylesToBookmarks);
                }
            }
        }
        public override bool ActiveDocumentExists()
        {
            try
            {
                // Any exception while reading ActiveDocument is treated as meaning there is no
                // active document.
                var activeDocument = ((ConnectWord) ConnectBase).WordApplication.ActiveDocument;
                return activeDocument != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            // Always reports failure; both file names are ignored. Word callers use
            // GeneratePreProcessInfoSharp instead.
            return ConnectBase.E_FAIL;
        }
        public override long GeneratePreProcessInfoSharp(string xmlFileName, bool convertLinks, bool convertHeadings)
        {
            // Every path below overwrites this starting value, so S_OK is never what is returned.
            long result = ConnectBase.S_OK;
            using (new StackTracer("AddinManagerWord::GeneratePreProcessInfoSharp", xmlFileName, convertLinks, convertHeadings))
            {
                try
                {


                    // If ConnectBase is not a ConnectWord, this gives null and the next statement
                    // throws, which the catch turns into 2.
                    var wordConnect = ConnectBase as ConnectWord;

                    Process process = new Process(wordConnect.WordApplication)
                    {
                        DetectActiveElements = convertLinks,
                        ConvertHeadingsToBookmarks = convertHeadings,
                        XmlPath = xmlFileName
                    };

                    // Maps OK to 0, Cancel to 1, and Abort or any other result to 2. For example,
                    // a user cancelling the extraction yields 1, and an exception also yields 2.
                    var dialogResult = process.ExtractOnBackground();
                    switch (dialogResult)
                    {
                        case DialogResult.OK:
                            result = 0L;
                            break;
                        case DialogResult.Cancel:
                            result = 1L;
                            break;
                        case DialogResult.Abort:
                            result = 2L;
                            break;
                        default:
                            result = 2L;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    result = 2L;
                }
            }
            return result;

        }
        #endregion

        #region Document handling routines
        private bool SaveActiveDocumentFile(NetOffice.WordApi.Document activeDocument)
        {
            try
            {
                // A never-saved document (empty Path) or one with unsaved edits needs the user's
                // consent and a Save As target, and declining either returns false. An already
                // saved, unchanged document returns true without calling Save.
                if (string.IsNullOrEmpty(activeDocument.Path) || !activeDocument.Saved)
                {
                    var result = MessageBox.Show(
                                                 Welvitor.OfficeAddin.Net.UI.Properties.Strings.
                                                     Msg_Info_NeedsToSaveActiveDocument,
                                                 Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName,
                                                 MessageBoxButtons.OKCancel,
                                                 MessageBoxIcon.Information);
                    if (result == DialogResult.Cancel)
                        return false;
                    // The dialog starts in the folder FileUtilities derives from the settings,
                    // unless the target is FixedFolder; then it starts in the user's Documents
                    // folder. The document's current name is proposed.
                    var saveAsDialog = new SaveFileDialog
                    {
                        InitialDirectory =
                            SettingsCreatePDF.TargetFolderType != PDFTargetFolderType.FixedFolder ?
                            FileUtilities.GetInitialDirectory(SettingsCreatePDF, "")
                            : Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        FileName = activeDocument.Name,
                        Filter = "Word file|*.doc;*.docx|All Files (*.*)|*.*",
                        FilterIndex = 1
                    };
                    if (saveAsDialog.ShowDialog() == DialogResult.OK)
                    {
                        activeDocument.SaveAs(saveAsDialog.FileName);
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                Tracer.Instance.TraceWL3("Exception [GetActiveDocumentFile]: {0}", e.ToString());
                return false;
            }
            return true;
        }

        private string GetActiveDocumentFile()
        {
            using (new StackTracer("GetActiveDocumentFile"))
            {
                string inputDoc = null; 
                try
                {

                    // Follows the same save-first rule as GetActiveDocument but returns only the
                    // full path. It returns null when there is no document, the save is declined
                    // or an exception occurs.
                    NetOffice.WordApi.Document activeDocument = ((ConnectWord)ConnectBase).WordApplication.ActiveDocument;
                    if (null != activeDocument)
                    {
                        if (!SaveActiveDocumentFile(activeDocument))
                            return null;
                    
                        inputDoc = activeDocument.FullName;
                        // The wrapper is released only after FullName has been read, so the
                        // returned path is the one just saved to.
                        activeDocument.Dispose();
                    }
            }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                }
                return inputDoc;
            }
        }

        private object GetActiveDocument()
        {
            using (new StackTracer("GetActiveDocument"))
            {
                object document = null;
                NetOffice.WordApi.Document activeDocument=null;
                try
                {
                    
                    activeDocument = ((ConnectWord)ConnectBase).WordApplication.ActiveDocument;
                    if (null != activeDocument)
                    {
                        // A null result covers no document, a declined save or an exception, and
                        // callers treat all of these as nothing to convert.
                        if (!SaveActiveDocumentFile(activeDocument))
                            return null;
                        // The custom page forms are collected after the save and before
                        // conversion, so the settings describe the document that is about to be
                        // converted.
                        FillCustomSizes(activeDocument);
                        // FullName is read after the save, so ActiveDocumentFileName holds the
                        // path just saved to, including a new Save As name.
                        ActiveDocumentFileName = activeDocument.FullName;
                        // Callers get the raw COM document, not the NetOffice wrapper, and the
                        // wrapper is not disposed here.
                        document = activeDocument.UnderlyingObject;
                    }
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                }
                return document;
            }
        }
        #endregion

        #region Conversion functionalities

        private void ConvertActiveDocumentToPDF()
        {
            // get the active document and save it

            object document = GetActiveDocument();
            if (document != null)
            {
                // The single document is wrapped in a list for the convertor, which also receives
                // this manager.
                List<object> documentList = new List<object> { document };
                new ListOfDocumentConvertor(documentList, SettingsCreatePDF, this).Convert();
            }
        }

        private void ConvertSelectedTextToPDF()
        {
        }
        bool SaveSelectionToTempFile(NetOffice.WordApi.Selection selection, Welvitor.OfficeAddin.Net.Utils.ConvertedFileInfo cfi)
        {
            using (new StackTracer("SaveSelectionToTempFile", selection, cfi))
            {
                // A null selection or null target info is traced and returns false before any Word
                // instance is started.
                if (selection == null || cfi == null)
                {
                    Tracer.Instance.TraceWL3("SaveSelectionToTempFile failed: no Selection or invalid target name");
                    return false;
                }
                // The temp file extension is chosen from the host application version before any
                // content is copied.
                cfi.TempFileExt = FileUtilities.GetDefaultFormatDoc(ConnectBase.ApplicationVersion);
                NetOffice.WordApi.Application appCopy = null;
                NetOffice.WordApi.Document docCopy = null;
                try
                {
                    // The copy is built in a separate hidden Word instance with alerts turned off,
                    // and the selection reaches it through the clipboard.
                    appCopy = new NetOffice.WordApi.Application();
                    appCopy.DisplayAlerts = NetOffice.WordApi.Enums.WdAlertLevel.wdAlertsNone;
                    appCopy.Visible = false;

                    docCopy = appCopy.Documents.Add();

                    selection.Copy();
                    appCopy.Selection.Paste();
                    // Selecting the whole pasted document makes the paragraph settings below apply
                    // to all of it.
                    appCopy.ActiveDocument.Select();

                    appCopy.Selection.ParagraphFormat.LineSpacing = selection.ParagraphFormat.LineSpacing;
                    // set as small space between paragraphs as possible in order to prevent phantom additional pages in created PDF-file
                    appCopy.Selection.ParagraphFormat.LineUnitBefore = 0.01f;
                    appCopy.Selection.ParagraphFormat.LineUnitAfter = 0.01f;

                    // The copy is saved in Word's default format to cfi.TempFullName.
                    docCopy.SaveAs(cfi.TempFullName, WdSaveFormat.wdFormatDocumentDefault);

                }
                catch (Exception e)
                {
                    // The user sees the generic error plus the exception message, the full text is
                    // traced, and the method returns false.
                    var message = string.Format("{0}{1}{1}{2}",
                                               Welvitor.OfficeAddin.Net.UI.Properties.Strings.
                                                   Msg_Error_ErrorOccured,
                                               Environment.NewLine, e.Message);
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    MessageBox.Show(message, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                finally
                {
                    // The finally block closes the copied document and the hidden instance on both
                    // success and failure.
                    docCopy.CloseDoc();
                    appCopy.CloseApp();
                }
            }


            return true;
        }
        private bool FillCustomSizes(Document sourceDocument)
        {            
            // The list is cleared first, so page forms from a previously converted document do not
            // carry over.
            SettingsCreatePDF.CustomPageForms.Clear();
		      var connectWord = ConnectBase as ConnectWord;
            var wordApplication = connectWord.WordApplication;
            Document oldDoc = (Document)sourceDocument;
            Sections docSections = oldDoc.Sections;
            // Sections are 1-based and walked from last to first, so the forms are added in
            // reverse section order.
            for (int i = docSections.Count; i > 0; i--)
            {
                Section docSection = docSections[i];
                PageSetup pageSetup = docSection.PageSetup;
                // Only sections with a custom paper size add an entry; standard sizes are left to
                // the converter.
                if (pageSetup.PaperSize == WdPaperSize.wdPaperCustom)
                {
                    float pageWidth, pageHeight;
                    // For a section that is not portrait, PageHeight is used as the width and
                    // PageWidth as the height.
                    if (pageSetup.Orientation == WdOrientation.wdOrientPortrait)
                    {
                        pageWidth = pageSetup.PageWidth;
                        pageHeight = pageSetup.PageHeight;
                    }
                    else
                    {
                        pageWidth = pageSetup.PageHeight;
                        pageHeight = pageSetup.PageWidth;
                    }
                    // Sizes are truncated to whole inches. For example, section 2 at 612 by 792
                    // points gives 8.5 by 11 inches and the name "CustomForm(2)_8x11".
                    string customSizeString = "CustomForm(" + i.ToString() + ")_" + ((int)oldDoc.Application.PointsToInches(pageWidth)).ToString() + "x" + ((int)oldDoc.Application.PointsToInches(pageHeight)).ToString();
                    // The form itself stores exact millimetre sizes, and its name is cut to at
                    // most 32 characters.
                    SettingsCreatePDF.CustomPageForms.Add(new CustomPageForm(oldDoc.Application.PointsToMillimeters(pageWidth), oldDoc.Application.PointsToMillimeters(pageHeight), (customSizeString.Length > 32) ? customSizeString.Substring(0, 32) : customSizeString));
                }
            }
            // Always returns true; an exception from Word propagates to the caller instead.
            return true;
        }

	    protected override dynamic GetDocumentContainer()
	    {
			var connectWord = ConnectBase as ConnectWord;
		    // Returns the raw COM object of the current active document without prompting for a
		    // save.
		    return connectWord.WordApplication.ActiveDocument.UnderlyingObject;
		}
        #endregion
    }
}
