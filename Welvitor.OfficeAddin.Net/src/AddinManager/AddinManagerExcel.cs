/*
 * Connects the PDF converter to Excel. It loads Excel settings from an INI file and turns the
 * active workbook into PDF, either through the save dialog or into a temp folder for an e-mail
 * attachment. Before converting, it makes sure the workbook is saved on disk, prompting for a
 * save-as when needed. It records the workbook's full name in ActiveDocumentFileName, which
 * ListOfDocumentConvertor reads for naming. It also copies Excel options onto the creator, stores
 * options set by numeric id, and writes preprocessing XML for the active workbook through
 * ConnectExcel's application object.
 */
namespace Welvitor.OfficeAddin.Net.AddinManager
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Welvitor.OfficeAddin.Net.AddinManager;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.Connect;
    using Welvitor.OfficeAddin.Net.Convertor;
    using Welvitor.OfficeAddin.Net.UI.Properties;
    using Welvitor.OfficeAddin.Net.UI.Win32Forms;
    using Welvitor.OfficeAddin.Net.Utils;
    using Welvitor.PdfCommon.Net.Api.Creator;
    using Welvitor.PdfCreator.Excel;

    public class AddinManagerExcel : AddinManagerBase
    {
        //
        // Constants
        //
        #region Constants

        // settings file name
        private const string WelvitorExcelAddinIni = "WelvitorExcelAddin.ini";

        #endregion // Constants

        //
        // AddinManager abstract methods
        //
        public AddinManagerExcel(ConnectBase connectBase) : base(connectBase)
        {
            // Load settings first
            SettingsCreatePDFStorage = new SettingsIniFile(WelvitorExcelAddinIni);

            // set excel specific settings
            SettingsCreatePDF = new SettingsExcel(SettingsCreatePDFStorage);

            // set dialog caption
            CaptionDialog = "Welvitor Pro Excel Addin";
        }

        #region public methods
        /// <summary>
        /// The base check must pass first. Any exception during conversion shows an error box and
        /// returns false. A cancelled dialog still returns true, because ConvertActiveDocumentToPDF
        /// returns no result.
        /// </summary>
        public override bool CreatePDF()
        {
            using (StackTracer stackTracer = new StackTracer("CreatePDF"))
            {
                if (!base.CreatePDF())
                {
                    return false;
                }

                try
                {
                    ConvertActiveDocumentToPDF();
                }
                catch (Exception e)
                {
                    // Gives the general error text, a blank line, and then the exception message.
                    string msg = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike CreatePDF, exceptions here are only traced; no message box is shown.
        /// </summary>
        public override bool CreatePDFAndAttach()
        {
            using (StackTracer stackTracer = new StackTracer("CreatePDFAndAttach"))
            {
                try
                {
                    if (!base.CreatePDFAndAttach())
                    {
                        return false;
                    }

                    // create pdf from active document
                    object activeDocument = GetActiveDocument();
                    // Null when there is no workbook or the save was cancelled. In those cases
                    // nothing is attached and true is returned; an error goes to the catch.
                    if (null != activeDocument)
                    {
                        // A fresh temp directory is passed as the target folder for the PDFs that
                        // get attached.
                        string tempDirectory = FileUtilities.CreateTempDirectory();
                        List<object> documentList = new List<object> { activeDocument };
                        try
                        {
                            List<string> targetFilenameList = CreatePDF(documentList, tempDirectory, true);
                            AttachToEmail(targetFilenameList);
                        }
                        finally
                        {
                            // Deletes the temp directory recursively, including the PDFs, after
                            // AttachToEmail returns or creating or attaching throws.
                            Directory.Delete(tempDirectory, true);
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
        #endregion // public methods

        #region protected methods
        protected override void LoadSpecificSettings(SettingsPane settingsPane)
        {
            // The Excel option group is built from the shared settings object and added to the
            // pane.
            SettingsGroupExcel settingsGroup = new SettingsGroupExcel(SettingsCreatePDF as SettingsExcel);
            settingsPane.AddControl(settingsGroup);
        }

        protected override void ApplySpecificSettings(Welvitor.PdfCommon.Net.Interfaces.Creator.OfficeCreatorBase pdfCreator)
        {
            SettingsExcel settings = SettingsCreatePDF as SettingsExcel;
            
            // Maps each bool setting to NativeVariantBoolean.True or False.
            pdfCreator.DetectLinks = (settings.ConvertLinks)? Welvitor.PdfCommon.Net.Enums.NativeVariantBoolean.True:Welvitor.PdfCommon.Net.Enums.NativeVariantBoolean.False;
            pdfCreator.CreateBookmarks = (settings.ConvertSheetsToBookmarks)? Welvitor.PdfCommon.Net.Enums.NativeVariantBoolean.True:Welvitor.PdfCommon.Net.Enums.NativeVariantBoolean.False;

            LanviTiaExcelCreator pdfExcelCreator = pdfCreator as LanviTiaExcelCreator;
            // PrintingView exists only on the Excel creator, so the generic creator is cast first.
            pdfExcelCreator.PrintingView = settings.PrintingView;
        }

        public override bool ActiveDocumentExists()
        {
            try
            {
                NetOffice.ExcelApi.Workbook workbook = ((ConnectExcel)this.ConnectBase).ExcelApplication.ActiveWorkbook;
                // Any exception, for example when Excel cannot be reached, counts as no active
                // workbook.
                return (null != workbook);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns S_OK or E_FAIL. The steps run in a fixed order: create the engine on the active
        /// workbook's COM object, load the option file, then write the XML.
        /// </summary>
        public override long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            long hr = ConnectBase.S_OK; // ok
            using (StackTracer stackTracer = new StackTracer("AddinManagerExcel::GeneratePreProcessInfo", optionFileName, xmlFileName))
            {
                try
                {
                    // The creator is disposed when the block ends, whether or not a step threw.
                    using (LanviTiaExcelCreator pdfCreator = new LanviTiaExcelCreator(null))
                    {
                        // init pdf creator (active document)
                        pdfCreator.CreateEngine(((ConnectExcel)this.ConnectBase).ExcelApplication.ActiveWorkbook.UnderlyingObject);

                        // load options
                        pdfCreator.PDFCreatorLoadOptionFile(optionFileName);

                        // create xml file
                        pdfCreator.PDFCreatorCreatePreProcessExcelDocument(xmlFileName);
                    }
                }
                catch(Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    hr = ConnectBase.E_FAIL; // no
                }
            }

            return hr;
        }

        public override object OpenDocument(string sFileName)
        {
            // Returns null for every file name.
            return null;
        }

        /// <summary>
        /// The int id is cast to Options, and unknown ids return false. A Value of the wrong type,
        /// such as a string for the bookmark flag, throws a cast exception that is caught, traced
        /// and turned into false.
        /// </summary>
        public override bool PutOptionSpecific(int Option, object Value)
        {        
            using (StackTracer stackTracer = new StackTracer("AddinManagerExcel::PutOptionSpecific", Option, Value))
            {
                try
                {
                    switch ((Options)Option)
                    {
                        case Options.PropertyConvertSheetsToBookmarks:
                            (SettingsCreatePDF as SettingsExcel).ConvertSheetsToBookmarks = (bool)Value;
                            break;

                        // Enum.ToObject accepts an integral Value, so a boxed int selects the
                        // matching SheetsLayout member.
                        case Options.PropertyPrintingView:
                            (SettingsCreatePDF as SettingsExcel).PrintingView = (Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing.SheetsLayout)Enum.ToObject(typeof(Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing.SheetsLayout), Value);
                            break;

                        default:
                            return false;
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
        #endregion // protected methods

        #region private methods
        /// <summary>
        /// Returns true once the workbook is on disk; returns false on Cancel or error. A save-as
        /// is needed when the workbook has no path yet or has unsaved changes.
        /// </summary>
        private bool SaveActiveDocumentFile(NetOffice.ExcelApi.Workbook activeDocument)
        {
            try
            {
                if (string.IsNullOrEmpty(activeDocument.Path) || !activeDocument.Saved)
                {
                    DialogResult result = MessageBox.Show(Strings.Msg_Info_NeedsToSaveActiveDocument, Strings.AddinFriendlyName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                    if (result == DialogResult.Cancel)
                    {
                        return false;
                    }

                    // The start folder comes from the settings unless the folder type is SpecificFolder, in
                    // which case the Documents folder is used. Filter index 1 selects the Excel
                    // file filter.
                    using (SaveFileDialog saveFileDialog = new SaveFileDialog
                    {
                        InitialDirectory = SettingsCreatePDF.TargetFolderType != Welvitor.PdfCommon.Net.Enums.Creator.PDFTargetFolderType.SpecificFolder
                        ? FileUtilities.GetInitialDirectory(SettingsCreatePDF, "")
                        : Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        FileName = activeDocument.Name,
                        Filter = "Excel file|*.xls;*.xlsx|All Files (*.*)|*.*",
                        FilterIndex = 1
                    })
                    {
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            activeDocument.SaveAs(saveFileDialog.FileName);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // A workbook that already has a path and no changes is still saved again.
                    activeDocument.Save();
                }
            }
            catch (Exception e)
            {
                Tracer.Instance.TraceWL3("Exception [SaveActiveDocumentFile]: {0}", e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the active workbook's full path after saving it, or null when there is no
        /// workbook, the save was cancelled, or an error occurred.
        /// </summary>
        private string GetActiveDocumentFile()
        {
            using (StackTracer stackTracer = new StackTracer("GetActiveDocumentFile"))
            {
                string activeDocumentFile = null;
                try
                {
                    NetOffice.ExcelApi.Workbook workbook = ((ConnectExcel)this.ConnectBase).ExcelApplication.ActiveWorkbook;
                    if (null != workbook)
                    {
                        if (!this.SaveActiveDocumentFile(workbook))
                        {
                            return null;
                        }

                        activeDocumentFile = workbook.FullName;
                        workbook.Dispose();
                    }
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                }

                return activeDocumentFile;
            }
        }
        /// <summary>
        /// Same steps as GetActiveDocumentFile, but returns the workbook's underlying COM object,
        /// and sets ActiveDocumentFileName as a side effect.
        /// </summary>
        private object GetActiveDocument()
        {
            using (StackTracer stackTracer = new StackTracer("GetActiveDocument"))
            {
                object document = null;
                try
                {
                    NetOffice.ExcelApi.Workbook workbook = ((ConnectExcel)this.ConnectBase).ExcelApplication.ActiveWorkbook;
                    if (null != workbook)
                    {
                        if (!this.SaveActiveDocumentFile(workbook))
                        {
                            return null;
                        }

                        // Must be set before conversion, because ListOfDocumentConvertor reads
                        // this name for the title and the target file.
                        ActiveDocumentFileName = workbook.FullName;
                        // The wrapper is not disposed: that would release the COM object
                        // returned here.
                        document = workbook.UnderlyingObject;
                    }
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    throw;
                }

                return document;
            }
        }
        private void ConvertActiveDocumentToPDF()
        {
            object activeDocument = GetActiveDocument();
            if (null != activeDocument)
            {
                List<object> documentList = new List<object> { activeDocument };
                // No target folder is given, so the convertor asks the user where to save; the
                // returned file list is not used.
                ListOfDocumentConvertor convertor = new ListOfDocumentConvertor(documentList, SettingsCreatePDF, this);
                convertor.Convert();
            }
        }
        #endregion // private methods
    }
}
