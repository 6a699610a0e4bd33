/*
 * Performs the Word side of the PDF conversion: it checks that the active document exists and is
 * saved, then hands it to the converter. CreatePDF first passes the base class check, then
 * dispatches on the data source stored in SettingsCreatePDF. GetActiveDocument asks for a save if
 * needed, records custom paper sizes into the shared settings, and returns the document's raw COM
 * object. CreatePDFAndAttach uses that same object to build PDFs in a temporary folder and attach
 * them to an e-mail. Options arrive as integer codes through PutOptionSpecific, and settings are
 * read from and written to an INI file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Connect;
using ExtensionMethods;
using Welvitor.OfficeAddin.Net.Convertor;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.UI.Win32Forms;

using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Enums.Creator;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

using Welvitor.PdfCreator.Word;

using NetOffice.Tools;
using NetOffice.WordApi;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    public class AddinManagerWord : AddinManagerBase
    {
        private const string WelvitorWordAddinIni = "WelvitorWordAddin.ini";

        public AddinManagerWord(ConnectBase connectBase)
            : base(connectBase)
        {
            // The settings object wraps the INI storage, so both must be created in this order.
            SettingsCreatePDFStorage = new SettingsIniFile(WelvitorWordAddinIni);
            SettingsCreatePDF = new SettingsWord(SettingsCreatePDFStorage);
            CaptionDialog = "Welvitor Pro Word Addin";
        }

        #region Overridden Abstract Members
        public override bool CreatePDF()
        {
            using (StackTracer stackTracer = new StackTracer("CreatePDF"))
            {
                // The base class check runs first; when it fails, nothing is converted.
                if (false == base.CreatePDF())
                    return false;

                try
                {
                    // Data sources other than the two cases below do nothing, and the method still
                    // returns true.
                    switch (SettingsCreatePDF.PDFDataSource)
                    {
                        case PDFDataSource.ActiveDocument:
                            ConvertActiveDocumentToPDF();
                            break;
                        case PDFDataSource.SelectedText:
                            ConvertSelectedTextToPDF();
                            break;

                    }
                }
                catch (Exception exception)
                {
                    // The format repeats argument 1, putting a blank line between the general
                    // error text and the exception message.
                    string MsgCreateError = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, exception.Message);

                    MessageBox.Show(MsgCreateError, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                    return false;
                }

                return true;
            }
        }
        public override bool CreatePDFAndAttach()
        {
            using (StackTracer stackTracer = new StackTracer("CreatePDFAndAttach"))
            {
                try
                {
                    if (false == base.CreatePDFAndAttach())
                        return false;

                    // A null result means there is no active document or the user declined to save
                    // it; in that case nothing is attached and true is returned.
                    object sourceObject = GetActiveDocument();
                    if (null != sourceObject)
                    {
                        string TempDir = FileUtilities.CreateTempDirectory();

                        List<object> sourceList = new List<object> { sourceObject };
                        try
                        {
                            List<string> arrPDFs = CreatePDF(sourceList, TempDir, true);
                            AttachToEmail(arrPDFs);
                        }
                        finally
                        {
                            // The temporary folder and the PDFs in it are deleted recursively once
                            // they have been attached, or when creating or attaching throws.
                            System.IO.Directory.Delete(TempDir, true);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Unlike CreatePDF, failures here are only traced, not shown to the user.
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                    return false;
                }
                return true;
            }
        }

        protected override void LoadSpecificSettings(SettingsPane settingsPane)
        {
            // The Word-specific settings group edits the same SettingsWord instance the conversion
            // reads.
            SettingsGroupWord SettingsGroup = new SettingsGroupWord((SettingsWord)SettingsCreatePDF);
            settingsPane.AddControl(SettingsGroup);

        }

        protected override void ApplySpecificSettings(OfficeCreatorBase pdfCreator)
        {
            SettingsWord settings = (SettingsWord)SettingsCreatePDF;
            // Maps each bool setting to the creator's native variant boolean.
            pdfCreator.DetectLinks = settings.ConvertLinks ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.CreateBookmarks = settings.ConvertHeadingStylesToBookmarks ? NativeVariantBoolean.True : NativeVariantBoolean.False;
        }

        public override bool ActiveDocumentExists()
        {
            try
            {
                // Word raises a COM error when no document is open, so the catch below also covers
                // that case.
                Document activeDocument = ((ConnectWord)ConnectBase).WordApplication.ActiveDocument;
                return (null != activeDocument);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public override long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            // Returns an HRESULT-style code: S_OK unless any step throws, in which case it is
            // E_FAIL.
            long lResult = ConnectBase.S_OK;

            using (new StackTracer("AddinManagerWord::GeneratePreProcessInfo", optionFileName, xmlFileName))
            {
                try
                {
                    using (var pdfWordCreator = new LanviTiaWordCreator(null))
                    {
                        // The engine must be bound to the active document's raw COM object before
                        // the option file is loaded and the pre-process XML is written.
                        pdfWordCreator.CreateEngine(((ConnectWord)ConnectBase).WordApplication.ActiveDocument.UnderlyingObject);
                        pdfWordCreator.PDFCreatorLoadOptionFile(optionFileName);
                        pdfWordCreator.PDFCreatorCreatePreProcessWordDocument(xmlFileName);
                    }
                }
                catch (Exception exception)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                    lResult = ConnectBase.E_FAIL;
                }
            }
            return lResult;
        }
        public override object OpenDocument(string sFileName)
        {
            return null;
        }

        #endregion

        #region Specific Options
        public override bool PutOptionSpecific(int Option, object Value)
        {
            using (new StackTracer("AddinManagerWord::PutOptionSpecific", Option, Value))
            {
                try
                {
                    // The integer code is cast to Options; only the bookmark option is handled,
                    // and every other code returns false.
                    Options option = (Options)Option;
                    switch (option)
                    {
                        case Options.PropertyConvertHeadingStylesToBookmarks:
                            (SettingsCreatePDF as SettingsWord).ConvertHeadingStylesToBookmarks = (bool)Value;
                            break;

                        default:
                            return false;
                    }
                }
                catch (Exception exception)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                    return false;
                }
                return true;
            }
        }
        #endregion

        private bool SaveActiveDocumentFile(Document activeDocument)
        {
            // check if last save is done
            try
            {
                // Asks for a save when the document has never been saved (empty Path) or has
                // unsaved changes; otherwise it returns true without a prompt.
                if ((String.IsNullOrEmpty(activeDocument.Path) || !activeDocument.Saved))
                {
                    DialogResult result = MessageBox.Show(Strings.Msg_Info_NeedsToSaveActiveDocument, Strings.AddinFriendlyName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                    if (result == DialogResult.Cancel)
                        return false;

                    using (SaveFileDialog saveFileDialog = new SaveFileDialog
                    {
                        InitialDirectory = (SettingsCreatePDF.TargetFolderType != PDFTargetFolderType.SpecificFolder) ? FileUtilities.GetInitialDirectory(SettingsCreatePDF, "") : Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        FileName = activeDocument.Name,
                        Filter = "Word file|*.doc;*.docx|All Files (*.*)|*.*",
                        FilterIndex = 1
                    })
                    {
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            // After SaveAs, FullName refers to the newly saved file, which callers
                            // then read.
                            activeDocument.SaveAs(saveFileDialog.FileName);
                            return true;
                        }
                    }
                    return false;
                }
            }
            catch (Exception exception)
            {
                Tracer.Instance.TraceWL3("Exception [SaveActiveDocumentFile]: {0}", exception.ToString());
                return false;
            }
            return true;
        }

        private string GetActiveDocumentFile()
        {
            using (StackTracer stackTracer = new StackTracer("GetActiveDocumentFile"))
            {
                string sActiveDocumentFileName = null;
                try
                {
                    Document activeDocument = ((ConnectWord)ConnectBase).WordApplication.ActiveDocument;
                    if (null != activeDocument)
                    {
                        if (false == SaveActiveDocumentFile(activeDocument))
                            return null;

                        sActiveDocumentFileName = activeDocument.FullName;
                        activeDocument.Dispose();
                    }
                }
                catch (Exception exception)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                }

                return sActiveDocumentFileName;
            }
        }

        private object GetActiveDocument()
        {
            using (StackTracer stackTracer = new StackTracer("GetActiveDocument"))
            {
                object documentObject = null;
                try
                {
                    Document activeDocument = ((ConnectWord)ConnectBase).WordApplication.ActiveDocument;
                    if (null != activeDocument)
                    {
                        if (false == SaveActiveDocumentFile(activeDocument))
                            return null;

                        // Custom page sizes are collected before conversion so that the PDF
                        // settings carry them.
                        FillCustomSizes(activeDocument);

                        // Records the file name in the shared manager state, then returns the raw
                        // COM object; the NetOffice wrapper is not disposed, as that would release it.
                        ActiveDocumentFileName = activeDocument.FullName;
                        documentObject = activeDocument.UnderlyingObject;
                    }
                }
                catch (Exception exception)
                {
                    // Errors are only traced, and null is returned so that callers skip
                    // conversion.
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                }

                return documentObject;
            }
        }

        private void ConvertActiveDocumentToPDF()
        {
            object sourceObject = GetActiveDocument();
            if (null != sourceObject)
            {
                // The converter takes a list, so the single document is wrapped in a one-element
                // list.
                List<object> sourceList = new List<object> { sourceObject };
                new ListOfDocumentConvertor(sourceList, SettingsCreatePDF, this).Convert();
            }
        }

        /// <summary>
        /// A hidden Word saves the selected text as a temporary document, which is converted like a
        /// file into a PDF named after the active document, at the place the settings choose (the
        /// Save As dialog when PromptForFilename is on). The temporary folder is removed on every
        /// path, as for a selection in an Outlook mail.
        /// </summary>
        private void ConvertSelectedTextToPDF()
        {
            using (StackTracer stackTracer = new StackTracer("ConvertSelectedTextToPDF"))
            {
                NetOffice.WordApi.Application wordApplication = ((ConnectWord)ConnectBase).WordApplication;
                string targetPDF = FileUtilities.ChoosePDFFileName(SettingsCreatePDF, wordApplication.ActiveDocument.FullName);
                if (string.IsNullOrEmpty(targetPDF))
                    return;

                ConvertedFileInfo cfi = new ConvertedFileInfo(Path.GetFileName(targetPDF), Path.GetDirectoryName(targetPDF), "", GroupingPDF.None);
                cfi.OverwritePDF = true;
                try
                {
                    if (SaveSelectionToTempFile(wordApplication.Selection, cfi) && ConvertTempFileToPDF(cfi))
                        cfi.MoveTempPDFToTargetPDF();
                }
                finally
                {
                    Directory.Delete(cfi.TempFolder, true);
                }
            }
        }

        private bool SaveSelectionToTempFile(Selection selection, ConvertedFileInfo cfi)
        {
            using (StackTracer stackTracer = new StackTracer("SaveSelectionToTempFile", selection, cfi))
            {
                // Both inputs are needed: the selection to copy from and cfi for the target name
                // and extension.
                if (null == selection || null == cfi)
                {
                    Tracer.Instance.TraceWL3("SaveSelectionToTempFile failed: no Selection or invalid target name");
                    return false;
                }

                // The file extension follows the Word version reported by ConnectBase.
                cfi.TempFileExt = FileUtilities.GetDefaultFormatDoc(ConnectBase.ApplicationVersion);
                NetOffice.WordApi.Application wordApp = null;
                Document wordNewDoc = null;
                try
                {
                    // A separate hidden Word instance with alerts turned off receives the copy, so
                    // the user's Word is left alone apart from the clipboard.
                    wordApp = new NetOffice.WordApi.Application();
                    wordApp.DisplayAlerts = NetOffice.WordApi.Enums.WdAlertLevel.wdAlertsNone;
                    wordApp.Visible = false;
                    wordNewDoc = wordApp.Documents.Add();

                    // Copy and Paste go through the Windows clipboard, replacing whatever it held.
                    selection.Copy();
                    wordApp.Selection.Paste();
                    // Selects the whole new document so that the paragraph formatting below
                    // applies to all pasted text.
                    wordApp.ActiveDocument.Select();

                    // Carries the source line spacing over, then sets the spacing before and after
                    // each paragraph in line units.
                    wordApp.Selection.ParagraphFormat.LineSpacing = selection.ParagraphFormat.LineSpacing;
                    wordApp.Selection.ParagraphFormat.LineUnitBefore = 0.01f;
                    wordApp.Selection.ParagraphFormat.LineUnitAfter = 0.01f;

                    wordNewDoc.SaveAs(cfi.TempFullName, NetOffice.WordApi.Enums.WdSaveFormat.wdFormatDocumentDefault);
                }
                catch (Exception exception)
                {
                    string msgBoxText = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, exception.Message);
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                    MessageBox.Show(msgBoxText, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                finally
                {
                    // The document and the extra Word instance are closed on every path, including
                    // after a failure.
                    wordNewDoc.CloseDoc();
                    wordApp.CloseApp();
                }
                return true;
            }
        }

        private bool FillCustomSizes(Document sourceDocument)
        {
            // The list is cleared first, so it holds only the sizes of the document being
            // converted.
            SettingsCreatePDF.CustomPageForms.Clear();

            NetOffice.WordApi.Application App = ((ConnectWord)ConnectBase).WordApplication;
            Sections sections = sourceDocument.Sections;
            for (int index = sections.Count; index > 0; index--) // start from last Section
            {
                Section section = sections[index];
                PageSetup pageSetup = section.PageSetup;

                // Only sections with custom paper produce an entry; standard paper sizes are
                // skipped.
                if (NetOffice.WordApi.Enums.WdPaperSize.wdPaperCustom == pageSetup.PaperSize)
                {
                    float width;
                    float height;
                    // Landscape sections swap the page dimensions so that width and height are
                    // always stored in portrait order.
                    if (NetOffice.WordApi.Enums.WdOrientation.wdOrientPortrait == pageSetup.Orientation)
                    {
                        width = pageSetup.PageWidth;
                        height = pageSetup.PageHeight;
                    }
                    else
                    {
                        width = pageSetup.PageHeight;
                        height = pageSetup.PageWidth;
                    }
                    // For example, section 2 in landscape with PageWidth 720 pt and PageHeight 576
                    // pt gives width 576 and height 720, so 8 by 10 inches at 72 points per inch
                    // and the name "CustomForm(2)_8x10".
                    string uniqueName = "CustomForm(" + index + ")_" + ((int)App.PointsToInches(width)) + "x" + ((int)App.PointsToInches(height));
                    // Sizes are stored in millimetres, and names longer than 32 characters are cut
                    // to their first 32.
                    SettingsCreatePDF.CustomPageForms.Add(new CustomPageForm(App.PointsToMillimeters(width), App.PointsToMillimeters(height),
                        (uniqueName.Length > 32) ? uniqueName.Substring(0, 32) : uniqueName));
                }
            }
            return true;
        }
    }
}
