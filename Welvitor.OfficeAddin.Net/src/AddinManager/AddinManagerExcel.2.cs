/*
 * Adapts the shared add-in manager to Excel. It stores the Excel PDF settings in an ini file and
 * turns the active workbook into a PDF through the document convertor, or into PDFs that are then
 * attached to an email. It also copies the Excel options into the converter settings. Both
 * conversion paths first make sure the workbook is saved, asking the user and offering a save
 * dialog when the workbook has never been saved or has unsaved changes. ApplySpecificSettings and
 * LoadSpecificSettings cast the SettingsExcel object that the constructor installs, so the two
 * must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using NetOffice.ExcelApi;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.UI.Win32Forms;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Convertor;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.Swig.Net;
using Welvitor.PdfCommon.Net.Enums.Creator;
using Welvitor.OfficeAddin.Net.Common;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    /// <summary>
    /// Excel manager. Each entry point gets the active workbook from the ConnectExcel instance held
    /// by the base class.
    /// </summary>
    public class AddinManagerExcel : AddinManagerBase
    {
        #region Constructors/Init

        public AddinManagerExcel(ConnectBase connectBase) :
            base(connectBase)
        {
            // The storage must be created before SettingsExcel, which wraps it so that its options
            // are read from and written to the Excel add-in ini file.
            SettingsCreatePDFStorage = new SettingsIniFile(WelvitorExcelAddinIni);
            SettingsCreatePDF = new SettingsExcel(SettingsCreatePDFStorage);

            CaptionDialog = "Welvitor Pro Excel Addin";
        }


        #endregion
        #region Properties

        #endregion
        #region Methods

        public override bool CreatePDF()
        {
            using (new StackTracer("CreatePDF"))
            {
                // A false result from the base check returns before any conversion, so the
                // PDF-created event is not raised.
                if (!base.CreatePDF())
                    return false;

                try
                {
                    // A null workbook (none open, or the save prompt was cancelled) converts
                    // nothing but still counts as success, so the event below is still raised.
                    ConvertActiveDocumentToPDF();
                }
                catch (Exception ex)
                {
                    // The error text is the generic message, a blank line, then the exception
                    // message, shown to the user and also traced in full.
                    string msg = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);

                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                    return false;
                }
            }
            // Raised only after a successful run, outside the tracer scope, so that failures and
            // early returns never report a created PDF.
            RaiseKissEventByName(new CreatorIdentification(), "ProExcelAddinPDFCreated");
            return true;
        }

        public override bool CreatePDFAndAttach()
        {
            using (new StackTracer("CreatePDFAndAttach"))
            {
                try
                {
                    // Unlike CreatePDF, failures here are only traced and no message box is shown.
                    if (!base.CreatePDFAndAttach())
                        return false;

                    // This can open the save prompt and save dialog; a null result skips the
                    // attach step and still returns true.
                    object currentDocument = GetActiveDocument();
                    if (currentDocument != null)
                    {
                        // A fresh temporary folder receives the generated PDFs and exists only for
                        // the time it takes to attach them.
                        string sourceFolder = FileUtilities.CreateTempDirectory();

                        var documentList = new List<object> { currentDocument };

                        try
                        {
                            // The workbook goes in as a one-element list; the returned paths point
                            // into sourceFolder.
                            List<string> list = CreatePDF(documentList, sourceFolder, true);
                            AttachToEmail(list);
                        }
                        finally
                        {
                            // The folder and everything in it are deleted even if creation or
                            // attaching throws, so AttachToEmail must be done with the files
                            // before it returns.
                            Directory.Delete(sourceFolder, true);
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

        protected override void LoadSpecificSettings(SettingsPane settingsPane)
        {
            // The direct cast relies on the constructor having set SettingsCreatePDF to a
            // SettingsExcel; another type would throw InvalidCastException here.
            SettingsGroupExcel settingsGroupExcel = new SettingsGroupExcel((SettingsExcel)SettingsCreatePDF);
            settingsPane.AddControl(settingsGroupExcel);
        }

        protected override void ApplySpecificSettings(IConverterSettings pdfCreatorSettings)
        {

            // All three checks must pass: Excel provider type, a non-null Excel cast of the native
            // settings, and Excel-specific add-in settings. Otherwise the native settings are left
            // untouched.
            bool isExcel = pdfCreatorSettings.SettingsType() == CPrintProviderType.cPrintProviderTypeExcel &&
                    SWIG_ConverterSettingsCaster.CastExcel(pdfCreatorSettings) != null &&
                    SettingsCreatePDF is SettingsExcel;

            if (isExcel)
            {
                IMsExcelConverterSettings settings = SWIG_ConverterSettingsCaster.CastExcel(pdfCreatorSettings);
                SettingsExcel sceCast = SettingsCreatePDF as SettingsExcel;

                settings.SetLinks(sceCast.ConvertLinks);
                settings.SetBookmarks(sceCast.ConvertSheetsToBookmarks);
                // The printing view enum is passed as its integer value, so the enum numbering
                // must match what the converter expects.
                settings.SetExcelLayout((int)sceCast.PrintingView);
            }
        }

        public override bool ActiveDocumentExists()
        {
            try
            {
                // Any COM failure while reading ActiveWorkbook is treated the same as no workbook
                // being open.
                NetOffice.ExcelApi.Workbook activeDocument = ((ConnectExcel)ConnectBase).ExcelApplication.ActiveWorkbook;
                return (activeDocument != null);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
        #region Private members

        private bool SaveActiveDocumentFile(NetOffice.ExcelApi.Workbook activeDocument)
        {
            try
            {
                // An empty Path means the workbook was never saved to disk, and Saved being false
                // means it has pending changes. Either case requires the user's consent and a save
                // dialog, while a clean, saved workbook only gets Save.
                if (string.IsNullOrEmpty(activeDocument.Path) || !activeDocument.Saved)
                {
                    DialogResult dlgResult;
                    dlgResult = MessageBox.Show(Strings.Msg_Info_NeedsToSaveActiveDocument, Strings.AddinFriendlyName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                    if (dlgResult == DialogResult.Cancel)
                        return false;

                    // When the target folder type is UserSelected the dialog opens in the user's
                    // Personal (Documents) folder; otherwise it opens in the folder the PDF
                    // settings point to.
                    using (SaveFileDialog saveFileDialog = new SaveFileDialog
                    {
                        InitialDirectory = SettingsCreatePDF.TargetFolderType != PDFTargetFolderType.UserSelected ? Utils.FileUtilities.GetInitialDirectory(SettingsCreatePDF, "") : Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        FileName = activeDocument.Name,
                        Filter = "Excel file|*.xls;*.xlsx|All Files (*.*)|*.*",
                        FilterIndex = 1
                    })
                    {
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            // SaveAs changes the workbook's FullName to the chosen file, which the
                            // callers then read.
                            activeDocument.SaveAs(saveFileDialog.FileName);
                            return true;
                        }
                    }
                    // Reached when the user closes the save dialog without choosing a file.
                    return false;
                }

                activeDocument.Save();
            }
            catch (Exception ex)
            {
                // Any exception, including one from Save, results in false, and callers treat that
                // the same as a cancelled save.
                Tracer.Instance.TraceWL3("Exception [GetActiveDocumentFile]: {0}", ex.ToString());
                return false;
            }
            return true;
        } // SaveActiveDocument


        /// <summary>
        /// Returns the saved workbook's full path, or null when there is no workbook, the save is
        /// refused, or an exception is traced and swallowed.
        /// </summary>
        private string GetActiveDocumentFile()
        {
            using (new StackTracer("GetActiveDocumentFile"))
            {
                string fullName = null;

                try
                {
                    NetOffice.ExcelApi.Workbook activeDocument = ((ConnectExcel)ConnectBase).ExcelApplication.ActiveWorkbook;
                    if (null != activeDocument)
                    {
                        if (!SaveActiveDocumentFile(activeDocument))
                            return null;

                        fullName = activeDocument.FullName;
                        // Only the NetOffice wrapper is disposed here; the path string was read
                        // first.
                        activeDocument.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
                return fullName;
            }//using StackTracer
        }//GetActiveDocumentFile

        /// <summary>
        /// Unlike GetActiveDocumentFile, this records the path in ActiveDocumentFileName, hands
        /// back the raw COM workbook for the convertor, and rethrows exceptions so that CreatePDF
        /// can report them.
        /// </summary>
        private object GetActiveDocument()
        {
            using (new StackTracer("GetActiveDocument"))
            {
                object result = null;

                try
                {
                    NetOffice.ExcelApi.Workbook activeDocument = ((ConnectExcel)ConnectBase).ExcelApplication.ActiveWorkbook;
                    if (null != activeDocument)
                    {
                        if (!SaveActiveDocumentFile(activeDocument))
                            return null;

                        ActiveDocumentFileName = activeDocument.FullName;
                        result = activeDocument.UnderlyingObject;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    throw;
                }
                return result;
            }//using StackTracer
        }//GetActiveDocument

        /// <summary>
        /// Wraps the active workbook in a one-element list for ListOfDocumentConvertor, which
        /// receives this manager as its callback target.
        /// </summary>
        private void ConvertActiveDocumentToPDF()
        {
            object currentDocument = GetActiveDocument();
            if (currentDocument != null)
            {
                var documentList = new List<object> { currentDocument };

                new ListOfDocumentConvertor(documentList,
                                            SettingsCreatePDF,
                                            this).Convert();
            }
        }//ConvertActiveDocumentToPDF


        protected override object GetDocumentContainer()
        {
            // Returns the raw COM object of the active workbook with no save prompt and no null
            // check on ActiveWorkbook.
            return ((ConnectExcel)ConnectBase).ExcelApplication.ActiveWorkbook.UnderlyingObject;
        }

        #endregion
        #region Data
        /// <summary>
        /// File name handed to SettingsIniFile for the Excel PDF options.
        /// </summary>
        private const string WelvitorExcelAddinIni = "WelvitorExcelAddin.ini";
        #endregion
    }
}
