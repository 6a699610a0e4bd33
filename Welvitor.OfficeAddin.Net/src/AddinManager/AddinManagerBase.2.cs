/*
 * Drives PDF creation for the Office add-in: it holds the secure-PDF and create-PDF settings,
 * checks them before a run, hands a document or a copied file to a converter from
 * ConverterFactory, and moves the temporary PDF to its target. Files go through ConvertFileToPDF,
 * then ConvertTempFileToPDF, then ConvertToPDF, and live documents go through
 * ConvertDocumentToPDF, then ConvertToPDF; both paths end in MoveTempPDFToTargetPDF, which may
 * re-enter ConvertToPDF through AppendPDF. ConvertedFileInfo carries the per-file state shared by
 * these steps: temp and target paths, grouping mode (Single, Merged or Packed), last-item flag and
 * clash action. Derived classes supply the document container, the active-document check and
 * environment-specific settings. SettingsCreatePDF must be assigned before most methods run,
 * because the constructor sets up only the secure settings.
 */
namespace Welvitor.OfficeAddin.Net.AddinManager
{
    using Welvitor.OfficeAddin.Net.Common;
    using Welvitor.OfficeAddin.Net.Common.ExtResources;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.Common.Utils;
    using Welvitor.OfficeAddin.Net.UI.Win32Forms;
    using Welvitor.OfficeAddin.Net.UI.Wpf;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Windows.Forms;
    using Welvitor.OfficeAddin.Net.OfficeDocumentProperties;
    using Welvitor.PdfCommon.Net.Api;
    using Welvitor.OfficeAddin.Net.Utils;
    using Welvitor.OfficeAddin.Net.Common.Enums;
    using Welvitor.OfficeAddin.Net.Connect;
    using Welvitor.OfficeAddin.Net.Convertor;
    using Welvitor.PdfCommon.Net.Enums.Creator;
    using Properties = Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// This class is the base class of the Add-ins
    /// </summary>
    public abstract class AddinManagerBase
    {
        #region Fields

        /// <summary>
        /// Short file name for welvitor secure settings
        /// </summary>
        private const string WelvitorOfficeAddinSecurePDFIni = "WelvitorOfficeAddinSecurePDF.ini";

        #endregion
        #region Properties

        /// <summary>
        /// Gets the container of the active document.
        /// </summary>
        /// <returns>the document container</returns>
        protected abstract object GetDocumentContainer();

        /// <summary>
        /// Load settings specifics to each addin environment into view.
        /// </summary>
        /// <param name="settingsPane">view of addin's settings</param>
        protected abstract void LoadSpecificSettings(SettingsPane settingsPane);

        /// <summary>
        /// Save settings specifics to each addin environment onto the pdf creator
        /// </summary>
        /// <param name="pdfCreatorSettings">native pdf settings</param>
        protected abstract void ApplySpecificSettings(IConverterSettings pdfCreatorSettings);

        /// <summary>
        /// Checks if the Microsoft Office currently has open documents.
        /// </summary>
        /// <returns>true if an open document exists</returns>
        public abstract bool ActiveDocumentExists();

        #endregion

        #region Constructor
        /// <summary>
        /// INI-backed storage created in the constructor from the short file name;
        /// SettingsSecurePDF is built on it and loads and saves through it.
        /// </summary>
        protected readonly ISettingsStorage SettingsSecurePDFStorage;        
        /// <summary>
       /// AddinManagerBase constructor
        /// </summary>
        /// <param name="connectBase">Connect instance</param>
        public AddinManagerBase(ConnectBase connectBase)
        {
            // Kept so that the dialogs can reach RibbonUi and so that E_FAIL and S_OK can be used
            // as return codes.
            ConnectBase = connectBase;
            // The storage must exist before the next line, because SettingsSecurePDF is
            // constructed with it.
            SettingsSecurePDFStorage = new SettingsIniFile(WelvitorOfficeAddinSecurePDFIni);
            SettingsSecurePDF = new SettingsSecurePDF(SettingsSecurePDFStorage);
            // Turns on Windows Forms visual styles, which affect the controls created afterwards,
            // such as the settings dialogs shown later.
            Application.EnableVisualStyles();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the IsExternalCall.
        /// </summary>
        public bool IsExternalCall;

        /// <summary>
        /// Gets SecurePDF settings
        /// </summary>
        public SettingsSecurePDF SettingsSecurePDF { get; private set; } 

        /// <summary>
        /// Gets or sets Create PDF settings
        /// </summary>
        public SettingsCreatePDF SettingsCreatePDF { get; set; }

        /// <summary>
        /// Gets or Sets CaptionDialog.
        /// </summary>
        public string CaptionDialog = "Welvitor Pro Office Addin";

        /// <summary>
        /// Gets or Sets ActiveDocumentFileName.
        /// </summary>
        public string ActiveDocumentFileName = "";

        /// <summary>
        /// Gets ConnectBase instance
        /// </summary>
        public ConnectBase ConnectBase { get; private set; }

        /// <summary>
        /// Gets or sets Settings of CreatePDF.
        /// </summary>
        protected ISettingsStorage SettingsCreatePDFStorage { get; set; }

        #endregion

        #region Method
        /// <summary>
        /// Optimizes the details for a document.
        /// </summary>
        /// <param name="xmlFileName">xml file name</param>
        /// <param name="convertLinks">bool to convert links, base on the users preferences.</param>
        /// <param name="convertHeadings">bool to convert links, base on the users preferences.</param>
        /// <returns>HResult state code. S_OK(0) to indicate success </returns>
        public virtual long GeneratePreProcessInfoSharp(string xmlFileName, bool convertLinks, bool convertHeadings)
        {
            // The base implementation always reports failure; only an override can return S_OK.
            return ConnectBase.E_FAIL;
        }

        /// <summary>
        /// preprocess a document before giving it to Calisto
        /// </summary>
        /// <param name="xmlFileName">xml file name for results</param>
        /// <param name="optionFileName">Options for pdf creator</param>
        /// <returns>HResult state code. S_OK(0) to indicate success </returns>
        public virtual long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            // hr stays E_FAIL unless every step inside the try completes, so a null container or
            // any exception still yields failure.
            long hr = ConnectBase.E_FAIL;
            using (var sTracer = new StackTracer("AddinManagerExcel::GeneratePreProcessInfo", optionFileName, xmlFileName))
            {
                try
                {
                    var documentContainer = GetDocumentContainer();
                    if (documentContainer != null)
                    {
                        // The using block disposes the converter even when loading options or
                        // pre-processing throws.
                        using (var pdfCreator = ConverterFactory.Instance().ConverterFromDocument(documentContainer))
                        {
                            IConverterSettings settingsTo = pdfCreator.Settings();
                            // Options are loaded from the file before PreProcessDocument so that
                            // pre-processing runs with them.
                            settingsTo.LoadOptionsFromFile(optionFileName);
                            pdfCreator.PreProcessDocument(xmlFileName);
                            hr = ConnectBase.S_OK;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and swallowed; the caller only sees the E_FAIL code.
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                }
            }
            return hr;
        }

        /// <summary>
        /// Opens the  current document
        /// </summary>
        /// <param name="sFileName">The file name(s)</param>
        /// <returns>The current document</returns>        
        public virtual object OpenDocument(string[] sFileName)
        {
            // The base implementation opens nothing and returns null.
            return null;
        }

        /// <summary>
        /// Dumps the attributes of the specified class.
        /// </summary>
        /// <param name="objClass">The class</param>
        /// <returns>The class content in string format</returns>        
        public string DumpClass(SettingsBase objClass)
        {
            string result = "";
            using (var sTracer = new StackTracer("AddinManagerBase::DumpClass", objClass))
            {
                try
                {
                    // Reflection on the runtime type, so the public properties of derived settings
                    // classes are included too.
                    var objectProperties = objClass.GetType().GetProperties();
                    foreach (var propertyInfo in objectProperties)
                    {
                        // Each property becomes a "Name=Value" line; for example, a true
                        // CreationPDFA gives "CreationPDFA=True\n", and a null value prints
                        // "null".
                        var value = propertyInfo.GetValue(objClass, null);
                        var valueStr = value != null ? value.ToString() : "null";
                        result += propertyInfo.Name + "=" + valueStr + "\n";
                    }
                }
                catch (Exception e)
                {
                    // A null objClass or any getter that throws makes the whole dump an empty
                    // string rather than a partial one.
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    return string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// Dumps the options.
        /// </summary>
        /// <returns>The current pdf and excel options as string</returns>        
        public string DumpOptions()
        {
            string result = "";
            // The two dumps are concatenated with no separator beyond each line's newline; if
            // SettingsCreatePDF is unset, its part comes out empty.
            result += DumpClass(SettingsSecurePDF);            
            result += DumpClass(SettingsCreatePDF);
            return result;
        }

        /// <summary>
        /// SetOption
        /// </summary>
        /// <param name="Option">The option.</param>
        /// <param name="Value">The value.</param>
        /// <returns>false = Option does not exists.</returns>        
        public bool SetOption(string Option, object Value)
        {
            using (var sTracer = new StackTracer("AddinManagerBase::PutOptionCreatePDF", Option, Value))
            {
                try
                {
                    // Create-PDF settings are tried first, so if both classes accept the same
                    // option name, only the create-PDF value changes.
                    if (SettingsCreatePDF.SetOption(Option, Value))
                    {
                        return true;
                    }
                    // Reached only when the create-PDF settings rejected the option.
                    if (SettingsSecurePDF.SetOption(Option, Value))
                    {
                        return true;
                    }                    
                    return false;
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    // Any exception, including one from an unset SettingsCreatePDF, is logged and
                    // reported as false, the same as an unknown option.
                    return false;
                }
            }
        }

        /// <summary>
        /// Verification of settings
        /// </summary>
        /// <returns>True if all valid</returns>
        protected virtual bool VerificationSettings()
        {
            // Cleared at the start of every verification so that forms from an earlier run are not
            // registered again; ConvertToPDF reads this list later.
            SettingsCreatePDF.CustomPageForms.Clear();
            // PDF/A and secure creation are not allowed together: OK turns security off and saves,
            // and Cancel aborts the whole creation.
            if (SettingsCreatePDF.CreationPDFA && SettingsCreatePDF.CreationSecure)
            {
                var caption = string.Format("{0}", Properties.Strings.Msg_Info_PdfARemoveSecurity);
                var result = MessageBox.Show(caption, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (DialogResult.OK == result)
                {
                    SettingsCreatePDF.CreationSecure = false;
                    SettingsCreatePDF.Save();
                    if (ConnectBase.RibbonUi != null)
                    {
                        // Makes the ribbon redraw the secure checkbox so it shows the value just
                        // turned off.
                        ConnectBase.RibbonUi.InvalidateControl("Creation_Secure_CheckBox");
                    }
                }
                else
                {
                    Tracer.Instance.TraceWL3("Creation canceled: CreationPDFA and CreationSecure settings both enabled");
                    return false;
                }
            }
            // The secure dialog is shown only for interactive calls with security on; external
            // calls use the stored secure settings. Because of short-circuiting, a cancelled
            // dialog returns false before ActiveDocumentExists is evaluated, and a run with no
            // active document fails in every case.
            if ((!IsExternalCall && SettingsCreatePDF.CreationSecure && !ShowSecureSettingsDialog()) || !ActiveDocumentExists())
            {
                Tracer.Instance.TraceWL3("ShowSecureSettingsDialog canceled or ActiveDocumentExists fail.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convert document to pdf
        /// </summary>
        /// <returns>True on success</returns>
        public virtual bool CreatePDF()
        {
            // In the base class this only runs the verification and converts nothing; the result
            // is whether the checks passed.
            return VerificationSettings();
        }

        /// <summary>
        /// Convert document to pdf and attach to email
        /// </summary>
        /// <returns>True on success</returns>
        public virtual bool CreatePDFAndAttach()
        {
            // The same verification as CreatePDF; no mail is created here.
            return VerificationSettings();
        }

        /// <summary>
        /// ConvertFileToPDF
        /// </summary>
        /// <param name="sourceFullName">Source File Name</param>
        /// <param name="cfi">Converted File Info</param>
        /// <returns>False if there is an error.</returns>        
        public bool ConvertFileToPDF(string sourceFullName, ConvertedFileInfo cfi)
        {
            using (var sTracer = new StackTracer("AddinManagerBase.ConvertFileToPDF", sourceFullName, cfi))
            {
                // Null arguments or a missing source file are rejected before anything is copied
                // or moved.
                if (cfi == null || sourceFullName == null || !File.Exists(sourceFullName))
                {
                    return false;
                }
                bool bConverted = false;
                try
                {
                    // The converter works on a copy at the temp name. File.Copy without overwrite
                    // throws if that temp file already exists, and the exception reaches the
                    // caller after the finally block runs.
                    File.Copy(sourceFullName, cfi.TempFullName);
                    // When an exception is thrown, the file will not exist. 
                    bConverted = File.Exists(cfi.TempFullName) && ConvertTempFileToPDF(cfi);
                }
                finally
                {
                    // Runs on success and on failure, so single or last items are moved if a
                    // result exists and the temp folder is cleaned up.
                    MoveTempPDFToTargetPDF(cfi);
                }
                return bConverted;
            }
        }

        /// <summary>
        /// ConvertTempFileToPDF
        /// </summary>
        /// <param name="cfi">ConvertedFileInfo</param>
        /// <returns>False if there is an error.</returns>        
        public bool ConvertTempFileToPDF(ConvertedFileInfo cfi)
        {
            using (var sTracer = new StackTracer("AddinManagerBase.ConvertTempFileToPDF", cfi))
            {
                if (cfi == null)
                {
                    return false;
                }
                string sourceFullName = cfi.TempFullName;
                // The extension is lowercased before the check, for example "C:\t\REPORT.DOCX"
                // gives ".docx"; files with no extension are rejected.
                var extension = Path.GetExtension(sourceFullName.ToLower());
                if (!File.Exists(sourceFullName) || string.IsNullOrEmpty(extension))
                {
                    return false;
                }
                bool bConverted = false;
                try
                {
                    using (var converter = ConverterFactory.Instance().ConverterFromFile(cfi.TempFullName))
                    {
                        // Tagging for non-last items is allowed unless the grouping is Merged, so
                        // in Merged mode only the last file is tagged; custom page forms are never
                        // used for files.
                        bConverted = ConvertToPDF(converter, cfi, PropertiesExtractorFactory.MakePropertiesExtractor(cfi.TempFullName), cfi.MultipleEmailsTo != GroupingPDF.Merged, false);
                    }
                }
                finally
                {
                    // The temp source is deleted afterwards unless its bare file name equals the
                    // target's. Only names are compared, not folders: a temp "C:\t\a.pdf" with
                    // target "D:\out\a.pdf" is kept.
                    if (Path.GetFileName(sourceFullName) != Path.GetFileName(cfi.TargetFullName))
                    {
                        File.Delete(sourceFullName);
                    }
                }
                return bConverted;
            }
        }

        /// <summary>
        /// ConvertDocumentToPDF
        /// </summary>
        /// <param name="SourceDocument">SourceDocument as object</param>
        /// <param name="cfi">Converted File Info</param>       
        /// <returns>False if there is an error.</returns>        
        public bool ConvertDocumentToPDF(object SourceDocument, ConvertedFileInfo cfi)
        {
            using (var sTracer = new StackTracer("AddinManagerBase.ConvertDocumentToPDF", cfi.TargetFullName, SourceDocument, cfi.IsLastInPackage))
            {
                if (SourceDocument == null)
                {
                    return false;
                }
                bool bConverted = false;
                try
                {
                    using (var converter = ConverterFactory.Instance().ConverterFromDocument(SourceDocument))
                    {
                        // For live documents, non-last items are tagged only in Single mode, and
                        // custom page forms are enabled.
                        bConverted = ConvertToPDF(converter, cfi, PropertiesExtractorFactory.MakePropertiesExtractor(SourceDocument), cfi.MultipleEmailsTo == GroupingPDF.Single, true);
                    }
                }
                finally
                {
                    // As in ConvertFileToPDF, the move and temp-folder cleanup run whatever the
                    // conversion outcome.
                    MoveTempPDFToTargetPDF(cfi);
                }
                return bConverted;
            }
        }

        /// <summary>
        /// ShowSecureSettingsDialog
        /// </summary>
        /// <returns>True if it is sucesfull</returns>        
        public bool ShowSecureSettingsDialog()
        {
            // The dialog edits the current SettingsSecurePDF instance directly.
            var createSecureDialog = new CreateSecureDialog(SettingsSecurePDF);
            createSecureDialog.Text = CaptionDialog;
            // A snapshot taken before the dialog opens, so a cancel can discard the edits the
            // dialog made in place.
            SettingsSecurePDF oldSettingsSecurePDF = SettingsSecurePDF.Clone();

            DialogResult dialogResult = createSecureDialog.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed
            // explicitly here.
            createSecureDialog.Dispose();
            if (dialogResult == DialogResult.OK)
            {
                // OK persists the edited settings to the INI storage.
                SettingsSecurePDF.Save();
            }
            else
            {
                // Cancel swaps in a copy of the snapshot, and storage is left untouched.
                SettingsSecurePDF = oldSettingsSecurePDF.Clone();
            }
            return (dialogResult == DialogResult.OK);
        }

        /// <summary>
        /// ShowAdvancedSettingsDialog
        /// </summary>
        /// <returns>True if it is sucesfull</returns>        
        public bool ShowAdvancedSettingsDialog()
        {
            // Saves the current state first so that the Load on cancel returns to exactly this
            // state and not to an older saved one.
            SettingsCreatePDF.Save();

            var advancedSettingsDialog = new AdvancedSettingsDialog();
            advancedSettingsDialog.Text = CaptionDialog;
            // The settings pane is told whether this manager is the Outlook one through a runtime
            // type check.
            var settingsPane = (SettingsPane)AddPaneToTabPage(advancedSettingsDialog, "tabPageSettings", new SettingsPane(this.SettingsCreatePDF, this is AddinManagerOutlook));
            // The derived class fills its environment-specific fields after the pane has been
            // created and placed on its tab.
            this.LoadSpecificSettings(settingsPane);
            
            var optimizationPane = AddPaneToTabPage(advancedSettingsDialog, "tabPageOptimization", new OptimizationPane(SettingsCreatePDF));
            var viewPane = AddPaneToTabPage(advancedSettingsDialog, "tabPageView", new ViewPane(this.SettingsCreatePDF));

            // The tab control's chrome: its outer size minus the area available to pages.
            var tabSize = advancedSettingsDialog.tabControl.Size - advancedSettingsDialog.tabControl.DisplayRectangle.Size;
            // Each dimension is the largest of the three panes plus the chrome; for example,
            // widths 400, 450 and 420 with an 8-pixel chrome give 458.
            var panelSize = new System.Drawing.Size(
                (settingsPane.Size.Width > optimizationPane.Size.Width ?
                    (settingsPane.Size.Width > viewPane.Size.Width ? settingsPane.Size.Width : viewPane.Size.Width) :
                    (optimizationPane.Size.Width > viewPane.Size.Width ? optimizationPane.Size.Width : viewPane.Size.Width)) + tabSize.Width,
                (settingsPane.Size.Height > optimizationPane.Size.Height ?
                    (settingsPane.Size.Height > viewPane.Size.Height ? settingsPane.Size.Height : viewPane.Size.Height) :
                    (optimizationPane.Size.Height > viewPane.Size.Height ? optimizationPane.Size.Height : viewPane.Size.Height)) + tabSize.Height);
            // The dock is removed so that the explicit size is not overridden by layout, then
            // docking is restored once the panes are set to fill.
            advancedSettingsDialog.tabControl.Dock = DockStyle.None;
            advancedSettingsDialog.tabControl.Size = panelSize;
            settingsPane.Dock = DockStyle.Fill;
            optimizationPane.Dock = DockStyle.Fill;
            viewPane.Dock = DockStyle.Fill;
            advancedSettingsDialog.tabControl.Dock = DockStyle.Fill;

            DialogResult dialogResult = advancedSettingsDialog.ShowDialog();
            advancedSettingsDialog.Dispose();
            if (dialogResult == DialogResult.OK)
            {
                // OK saves and invalidates the whole ribbon so that every control re-reads its
                // state.
                SettingsCreatePDF.Save();
                if (ConnectBase.RibbonUi != null)
                {
                    ConnectBase.RibbonUi.Invalidate();
                }
            }
            else
            {
                // Cancel reloads from storage, discarding the in-memory edits made by the panes.
                SettingsCreatePDF.Load();
            }
            return dialogResult == DialogResult.OK;
        }

        /// <summary>
        /// Allowables the -extension to create pdf, filter
        /// </summary>
        /// <param name="ext">file extentions to convert</param>
        /// <returns>True if the source file is allowed0</returns>
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        public bool AllowableExtToCreatePDF(string ext)
        {
            // Only null and the exact strings ".exe" and ".dll" are refused. The comparison is
            // ordinal and case-sensitive, so ".EXE" is accepted, and so is an empty string.
            if (ext != null && !ext.Equals(".exe") && !ext.Equals(".dll"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Raise a KISS event for module and pass the locale
        /// </summary>
        /// <param name="identification">Module identification</param>
        /// <param name="sEventName">Kiss event name</param>
        /// <returns>List of raised kiss events</returns>
        public FResults RaiseKissEventByName(ModuleIdentification identification, string sEventName)
        {
            try
            {
                // Raises the named event with the current culture's language name and returns the
                // list of raised events.
                return ConverterFactory.RaiseKissEventCreationSuccessWithLanguageInfo(sEventName, CultureHelper.CurrentCultureLangName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// AttachToEmail
        /// </summary>
        /// <param name="fileList">file list.</param>
        protected virtual void AttachToEmail(List<string> fileList)
        {
            using (var sTracer = new StackTracer("AttachToEmail"))
            {
                try
                {
                    // All files are attached in list order to one message, and then the send popup
                    // is opened with two empty strings.
                    SendFileTo.MAPI sfmapi = new SendFileTo.MAPI();

                    foreach (string file in fileList)
                    {
                        sfmapi.AddAttachment(file);
                    }
                    sfmapi.SendMailPopup(string.Empty, string.Empty);
                }
                catch (Exception ex)
                {
                    // Failures are shown to the user and traced but not rethrown, so callers
                    // cannot tell that the mail was not prepared.
                    string message = string.Format("{0}{1}{1}{2}", Properties.Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                    MessageBox.Show(message, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Create PDF from list of documents(file names)
        /// </summary>
        /// <param name="sourceFileNames">Source file name list</param>
        /// <param name="targetFolder">Target folder</param>
        /// <param name="disableOpenAfterCreation">true to disable open PDF after creation.</param>
        /// <returns>List of target pdf files</returns>
        protected List<string> CreatePDF(List<string> sourceFileNames, string targetFolder, bool disableOpenAfterCreation)
        {
            bool oldOpen = SettingsCreatePDF.OpenPDFFileAfterCreation;
            // Opening after creation stays on only if it was already on and the caller did not
            // disable it; for example, an old value of true with disable set to true gives false
            // during the conversion.
            SettingsCreatePDF.OpenPDFFileAfterCreation = oldOpen && !disableOpenAfterCreation;

            // The convertor gets the shared settings object itself, so it sees the temporary
            // override.
            var listOfFileConvertor = new ListOfFileConvertor(sourceFileNames, SettingsCreatePDF, this, targetFolder);
            try
            {
                return listOfFileConvertor.Convert();
            }
            finally
            {
                // The original flag is restored even if Convert throws.
                SettingsCreatePDF.OpenPDFFileAfterCreation = oldOpen;
            }
        }

        /// <summary>
        /// Create PDF from list of documents(aka: workbooks)
        /// </summary>
        /// <param name="sourceDocuments">List of source documents</param>
        /// <param name="targetFolder">Target folder</param>
        /// <param name="disableOpenAfterCreation">true to disable open PDF after creation.</param>
        /// <returns>List of target pdf files</returns>
        protected List<string> CreatePDF(List<object> sourceDocuments, string targetFolder, bool disableOpenAfterCreation)
        {
            bool oldOpen = SettingsCreatePDF.OpenPDFFileAfterCreation;
            // Same temporary override as the file-list overload, applied to live documents.
            SettingsCreatePDF.OpenPDFFileAfterCreation = oldOpen && !disableOpenAfterCreation;

            var listOfDocumentConvertor = new ListOfDocumentConvertor(sourceDocuments, SettingsCreatePDF, this, targetFolder);
            try
            {
                return listOfDocumentConvertor.Convert();
            }
            finally
            {
                // Restores the user's setting even when the conversion fails.
                SettingsCreatePDF.OpenPDFFileAfterCreation = oldOpen;
            }
        }

        /// <summary>
        /// AttachToEmail
        /// </summary>
        /// <param name="fileName">file name.</param>
        /// <param name="mailItem">mail item.</param>
        protected void AttachToEmail(string fileName, NetOffice.OutlookApi.MailItem mailItem)
        {
            using (var sTracer = new StackTracer("AttachFileToEmail", fileName, mailItem))
            {
                try
                {
                    {
                        // olByValue attaches a copy of the file; the mail is then saved and
                        // displayed non-modally.
                        mailItem.Attachments.Add(fileName, NetOffice.OutlookApi.Enums.OlAttachmentType.olByValue, System.Type.Missing, System.Type.Missing);
                        mailItem.Save();
                        mailItem.Display(false);
                    }
                }
                catch (Exception e)
                {
                    // Errors are reported to the user and traced, and the method returns normally.
                    string message = string.Format("{0}{1}{1}{2}", Properties.Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                    MessageBox.Show(message, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                }
            }
        }

        /// <summary>
        /// Moves the temporary pdf to targetpdf.
        /// </summary>
        /// <param name="cif">ConvertedFileInfo</param>
        protected void MoveTempPDFToTargetPDF(ConvertedFileInfo cif)
        {
            // Only a Single item or the last item of a package is moved; earlier Merged or Packed
            // items return here, before the try, so their temp folder survives for the next items.
            bool bConvert = ((GroupingPDF.Single == cif.MultipleEmailsTo) || cif.IsLastInPackage);

            if (!bConvert)
            {
                return;
            }
            try
            {
                // Packed output lives in the temp portfolio file, while other modes use the
                // target's file name inside the temp folder; for example, target "D:\out\r.pdf"
                // with temp folder "C:\t" gives "C:\t\r.pdf".
                string tempFullName = (GroupingPDF.Packed == cif.MultipleEmailsTo) ?
                    cif.TargetTempPortfolioFileName :
                    Path.Combine(cif.TempFolder, Path.GetFileName(cif.TargetFullName));

                var fileName = Path.GetFileName(tempFullName);
                // No result to move: the method returns, but the finally block still deletes the
                // temp folder.
                if (string.IsNullOrEmpty(fileName) || !File.Exists(tempFullName))
                {
                    return;
                }
                if (File.Exists(cif.TargetFullName))
                {
                    switch (cif.FileExistAction)
                    {
                        case FileExistAction.ReplaceOnClash:
                        case FileExistAction.AppendOnClash:
                            // A Packed portfolio is never appended; for Replace or Append it falls
                            // through to the delete-and-move branch.
                            if (cif.MultipleEmailsTo == GroupingPDF.Packed)
                            {
                                goto case FileExistAction.RenameOnClash;
                            }
                            // Appends or replaces by converting the temp PDF straight into the
                            // existing target with the configured clash action.
                            var result = AppendPDF(tempFullName, cif.TargetFullName, cif.FileExistAction);
                            if (!result)
                            {
                                // The IOException reaches the caller only after the finally block
                                // has removed the temp folder.
                                throw new IOException(string.Format(Properties.Strings.Msg_Error_AppendToFileFailed, Properties.Strings.AddinFriendlyName, cif.TargetFullName));
                            }
                            break;
                        case FileExistAction.Error:
                        case FileExistAction.RenameOnClash:
                            // Both Error and RenameOnClash delete the existing target and move the
                            // new PDF into its place.
                            File.Delete(cif.TargetFullName);
                            File.Move(tempFullName, cif.TargetFullName);
                            break;
                        default:
                            // Any other clash action throws, and the temp folder is still cleaned
                            // up.
                            throw new ArgumentException(string.Format("Invalid cif.FileExistAction={0}", cif.FileExistAction));
                    }
                }
                else
                {
                    File.Move(tempFullName, cif.TargetFullName);
                }
            }
            finally
            {
                try
                {
                    // Recursive delete runs in every outcome that reaches the try, and a failure
                    // to delete is ignored.
                    Directory.Delete(cif.TempFolder, true);
                }
                catch (Exception)
                {
                    // what else we can do?
                }
            }
        }

        /// <summary>
        /// ConvertToPDF
        /// </summary>
        /// <param name="converter">Converter</param>
        /// <param name="cfi">Converted File Info</param>
        /// <param name="propertiesExtractor">PropertiesExtractor</param>
        /// <param name="enableTaggedPdfInNonLastItem">if set to <c>true</c> [enable tagged PDF in non last item].</param>
        /// <param name="enableCustomPageForms">if set to <c>true</c> [enable custom page forms].</param>
        /// <param name="targetFileNameOverride">Target file name override</param>
        /// <param name="useFileExistActionFromCfi">Use file exist action from cfi</param>
        /// <returns>True if conversion of content is ok, false otherwise</returns>
        private bool ConvertToPDF(IConverter converter, ConvertedFileInfo cfi, PropertiesExtractor propertiesExtractor, bool enableTaggedPdfInNonLastItem, bool enableCustomPageForms, string targetFileNameOverride = null, bool useFileExistActionFromCfi = false)
        {
            var cfiMultipleEmailsTo = cfi.MultipleEmailsTo;
            // The override is used by AppendPDF to write directly into an existing target;
            // otherwise the output goes to the temp target name.
            string fileToConvertTo = string.IsNullOrEmpty(targetFileNameOverride) ? cfi.TargetTempFileName : targetFileNameOverride;
            string fileToConvertFrom = cfi.TempFullName;
            bool lastItem = cfi.IsLastInPackage;
            bool returnValue = false;
            CreationResult state1 = CreationResult.None;
            // Passed as the first argument both when custom forms are added and when they are
            // deleted, so the removal matches the registration.
            var creator = "Welvitor PDF Creator (Pro 11)";
            try
            {
                var settingsTo = converter.Settings();
                settingsTo.SetFileName(fileToConvertTo);
                // The clash action defaults to Error and changes only if the output file already
                // exists.
                FileExistAction fileExistAction = FileExistAction.Error;
                if (File.Exists(fileToConvertTo))
                {
                    if (useFileExistActionFromCfi)
                    {
                        // The AppendPDF path takes the caller's Replace or Append action.
                        fileExistAction = cfi.FileExistAction;
                    }
                    else if (GroupingPDF.Merged == cfiMultipleEmailsTo)
                    {
                        // In Merged mode each later item appends to the temp PDF already written
                        // by earlier items, building one file.
                        fileExistAction = FileExistAction.AppendOnClash;
                    }
                }
                settingsTo.SetFileExistAction(fileExistAction);

                if (GroupingPDF.Packed == cfiMultipleEmailsTo)
                {
                    // Packed items also feed the temp portfolio that MoveTempPDFToTargetPDF later
                    // moves.
                    settingsTo.SetPortfolioFileName(cfi.TargetTempPortfolioFileName);
                }

                // Encryption and permissions are applied only for Single items or the last item,
                // so grouped output is secured once, at the final step.
                if (SettingsCreatePDF.CreationSecure)
                {
                    if ((cfiMultipleEmailsTo == GroupingPDF.Single ||
                        lastItem))
                    {
                        ApplySecurePDFSettings(settingsTo);
                    }
                }

                bool bSettingSetTaggedModeState = SettingsCreatePDF.CreationTaggedPDF;

                if (bSettingSetTaggedModeState)
                {
                    // When tagging is on, non-last items are tagged only if
                    // enableTaggedPdfInNonLastItem is set; for example, a Merged file conversion
                    // tags only its last item.
                    bSettingSetTaggedModeState = enableTaggedPdfInNonLastItem ? true : lastItem;
                }
                var taggedModeState = bSettingSetTaggedModeState ? EnabledState.On : EnabledState.Off;

                settingsTo.SetTaggedModeState(taggedModeState);

                // General settings are applied first, then the environment-specific ones, then the
                // document's own properties.
                ApplyCreatePDFSettings(settingsTo);

                ApplySpecificSettings(settingsTo);

                if (propertiesExtractor != null)
                {
                    // Uses properties read from the source file or document by the extractor.
                    propertiesExtractor.ApplyToPDFCreator(settingsTo, this);
                }

                if (enableCustomPageForms)
                {
                    foreach (var item in SettingsCreatePDF.CustomPageForms)
                    {
                        // Custom paper sizes are registered before printing and removed in the
                        // finally block.
                        CustomPrintForm.AddCustomPaperSize(creator, item.Name, item.Width, item.Height);
                    }
                }

                // Runs the conversion and maps the converter's status to a CreationResult.
                state1 = DoPrint(converter);
                // In Packed mode an existing portfolio counts as success whatever the conversion
                // status was.
                var success = GroupingPDF.Packed == cfi.MultipleEmailsTo && File.Exists(cfi.TargetTempPortfolioFileName);
                switch (state1)
                {
                    // A successful or cancelled conversion shows no message.
                    case CreationResult.Ok:
                    case CreationResult.PrintingCancelled:
                        break;
                    default:
                        // Error messages are suppressed when a packed portfolio exists.
                        if (!success)
                        {
                            ShowCreationResult(state1);
                        }
                        break;
                }
                Console.WriteLine("Conversion state: {0}", state1.ToString());
                // True only for an Ok status with an existing output file, or for packed success;
                // a cancel returns false.
                returnValue = ((state1 == CreationResult.Ok) && File.Exists(fileToConvertTo)) || success;
            }
            finally
            {
                if (enableCustomPageForms)
                {
                    foreach (var item in SettingsCreatePDF.CustomPageForms)
                    {
                        CustomPrintForm.DeleteCustomForm(creator, item.Name);
                    }
                    // Clearing keeps these forms from being registered again on the next
                    // conversion.
                    SettingsCreatePDF.CustomPageForms.Clear();
                }

                // In packed mode the temporary pdf is removed.
                if (GroupingPDF.Packed == cfi.MultipleEmailsTo)
                {
                    // Runs even when conversion failed, since it is in the finally block.
                    File.Delete(fileToConvertTo);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// DoPrint
        /// </summary>
        /// <param name="pdfCreator">PDFCreator</param>
        /// <returns>Creation result</returns>
        private static CreationResult DoPrint(IConverter pdfCreator)
        {
            // Several statuses collapse into one result: file-open, OS, rename-on-clash and
            // create-file failures all become Failed, and any status not listed becomes BadData.
            CreationResult result = CreationResult.Ok;
            switch (pdfCreator.Print())
            {
                case TaskStatement.CONVERTING_BAD_DATA:
                    result = CreationResult.BadData;
                    break;
                case TaskStatement.ERROR:
                    result = CreationResult.Error;
                    break;
                case TaskStatement.CONVERTING_EMAIL_CANCEL:
                    result = CreationResult.PrintingCancelled;
                    break;
                case TaskStatement.OK:
                    result = CreationResult.Ok;
                    break;
                case TaskStatement.CONVERTING_EMAIL_NOT_EXIST:
                    result = CreationResult.NothingToPrint;
                    break;
                case TaskStatement.CONVERTING_NOT_COMPLIANT:
                    result = CreationResult.PdfANotCompliant;
                    break;
                case TaskStatement.CONVERTING_TIMEOUT:
                    result = CreationResult.Timeout;
                    break;
                case TaskStatement.CONVERTING_EMAIL_FAILD_OPEN_FOR_READ:
                    result = CreationResult.Error;
                    break;
                case TaskStatement.OPEN_FILE_FAILED:
                    result = CreationResult.Failed;
                    break;
                case TaskStatement.OS_ERROR:
                    result = CreationResult.Failed;
                    break;
                case TaskStatement.OPERATION_NOT_COMPLETED:
                    result = CreationResult.Error;
                    break;
                case TaskStatement.UNABLE_RENAME_ON_CLASH:
                    result = CreationResult.Failed;
                    break;
                case TaskStatement.OBJECT_ALREADY_EXIST:
                    result = CreationResult.Error;
                    break;
                case TaskStatement.CREATE_FILE_FAILED:
                    result = CreationResult.Failed;
                    break;
                default:
                    result = CreationResult.BadData;
                    break;
            }
            return result;
        }

        /// <summary>
        /// AppendPDF
        /// </summary>
        /// <param name="sourcePDFFullName">SourcePath</param>
        /// <param name="targetPDFFullName">TargetPath</param>
        /// <param name="appendOperation">appendOperation</param>
        /// <returns>bool</returns>
        private bool AppendPDF(string sourcePDFFullName, string targetPDFFullName, FileExistAction appendOperation)
        {
            // Both files must exist; a false result here makes MoveTempPDFToTargetPDF throw an
            // IOException.
            if (!File.Exists(targetPDFFullName))
            {
                return false;
            }
            if (!File.Exists(sourcePDFFullName))
            {
                return false;
            }
            // A Single, last-in-package descriptor whose temp source is the new PDF, so secure
            // settings apply when security is enabled and the caller's clash action is used
            // because the target exists.
            var cfi = new ConvertedFileInfo(Path.GetFileName(targetPDFFullName), Path.GetDirectoryName(targetPDFFullName), targetPDFFullName, GroupingPDF.Single) 
            {
                FileExistAction = appendOperation,
                IsLastInPackage = true,
                TempFullName = sourcePDFFullName
            };
            bool returnValue = false;
            using (var converter = ConverterFactory.Instance().ConverterFromFile(cfi.TempFullName))
            {
                // enableCustomPageForms = false to prevent the previous custom pages to be selected (as in packed mode conversion) when the page size is not the same.
                // passing target as variable to convert instead of file name 
                returnValue = ConvertToPDF(converter, cfi, PropertiesExtractorFactory.MakePropertiesExtractor(cfi.TempFullName), true, false, targetPDFFullName, true);
            }
            return returnValue;
        }

        /// <summary>
        /// ShowCreationResult
        /// </summary>
        /// <param name="state">state</param>
        private void ShowCreationResult(CreationResult state)
        {
            // Ok and PrintingCancelled never reach this method, because ConvertToPDF filters them
            // out; Error and any unlisted value get the generic error text.
            string message = string.Empty;
            switch (state)
            {
                case CreationResult.BadData:
                    message = Properties.Strings.Msg_Error_Creation_BadData;
                    break;
                case CreationResult.Failed:
                    message = Properties.Strings.Msg_Error_Creation_Failed;
                    break;
                case CreationResult.None:
                    message = Properties.Strings.Msg_Error_Creation_None;
                    break;
                case CreationResult.NothingToPrint:
                    message = Properties.Strings.Msg_Error_Creation_NothingToPrint;
                    break;
                case CreationResult.PdfANotCompliant:
                    message = Properties.Strings.Msg_Error_Creation_PdfANotCompliant;
                    break;
                case CreationResult.Timeout:
                    message = Properties.Strings.Msg_Error_Creation_Timeout;
                    break;
                default:
                    message = Properties.Strings.Msg_Error_Creation_Error;
                    break;
            }
            MessageBox.Show(message, Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// ApplySecurePDFSettings
        /// </summary>
        /// <param name="settingsTo">settingsTo</param>
        private void ApplySecurePDFSettings(IConverterSettings settingsTo)
        {
            // Encryption is always set, but each password only when non-null, so a null password
            // leaves the converter's own value.
            settingsTo.SetDocumentEncryption(SettingsSecurePDF.DocumentEncryption);
            if (SettingsSecurePDF.UserPassword != null)
            {
                settingsTo.SetUserPassword(SettingsSecurePDF.UserPassword);
            }
            if (SettingsSecurePDF.OwnerPassword != null)
            {
                settingsTo.SetOwnerPassword(SettingsSecurePDF.OwnerPassword);
            }
            // Boolean settings are converted to EnabledState, while AllowEdit and AllowPrint are
            // passed through unchanged.
            settingsTo.SetAllowScreenReaderAccess(SettingsSecurePDF.AllowScreenReaderAccess ? EnabledState.On : EnabledState.Off);
            settingsTo.SetAllowEdit(SettingsSecurePDF.AllowEdit);
            settingsTo.SetAllowCopyContent(SettingsSecurePDF.AllowCopyContent ? EnabledState.On : EnabledState.Off);
            settingsTo.SetAllowPrint(SettingsSecurePDF.AllowPrint);
        }

        /// <summary>
        /// ApplyCreatePDFSettings
        /// </summary>
        /// <param name="settingsTo">settingsTo</param>
        private void ApplyCreatePDFSettings(IConverterSettings settingsTo)
        {
            //converter creation-specific settings
            settingsTo.SetSaveAs(SettingsCreatePDF.CreationPDFA ? PdfCompliance.PdfA1 : PdfCompliance.Pdf);

            // Summary fields are copied only when enabled, and each one only when non-null.
            if (SettingsCreatePDF.ConvertDocumentSummary)
            {
                if (SettingsCreatePDF.DocumentAuthor != null)
                {
                    settingsTo.SetAuthor(SettingsCreatePDF.DocumentAuthor);
                }
                if (SettingsCreatePDF.DocumentTitle != null)
                {
                    settingsTo.SetTitle(SettingsCreatePDF.DocumentTitle);
                }
                if (SettingsCreatePDF.DocumentSubject != null)
                {
                    settingsTo.SetSubject(SettingsCreatePDF.DocumentSubject);
                }
                if (SettingsCreatePDF.DocumentHyperlinkBase != null)
                {
                    settingsTo.SetHyperlinkBase(SettingsCreatePDF.DocumentHyperlinkBase);
                }
            }

            //options optimization
            settingsTo.SetPdfConversionOptimize(SettingsCreatePDF.DocumentOptimization);
            // Downsampling DPI, downsampling type and encoder are set separately for colour,
            // grayscale and monochrome images.
            settingsTo.SetColorDownsampleDPI(SettingsCreatePDF.DownsampleDpiColor);
            settingsTo.SetColorDownsampleType(SettingsCreatePDF.DownsampleTypeColor);
            settingsTo.SetColorEncoder(SettingsCreatePDF.ColorCompression);
            settingsTo.SetGrayDownsampleDPI(SettingsCreatePDF.DownsampleDpiGrayscale);
            settingsTo.SetGrayDownsampleType(SettingsCreatePDF.DownsampleTypeGrayscale);
            settingsTo.SetGrayEncoder(SettingsCreatePDF.GrayscaleCompression);
            settingsTo.SetMonoEncoder(SettingsCreatePDF.MonochromeCompression);
            settingsTo.SetMonoDownsampleType(SettingsCreatePDF.DownsampleTypeMonochrome);
            settingsTo.SetMonoDownsampleDPI(SettingsCreatePDF.DownsampleDpiMonochrome);
            // The first flag that is set wins, in the order Subset, All, No; if none is set, font
            // optimisation is not set here at all.
            if (SettingsCreatePDF.SubsetFonts)
            {
                settingsTo.SetFontOptimization(FontEmbedding.Subset);
            }
            else if (SettingsCreatePDF.EmbedAllFonts)
            {
                settingsTo.SetFontOptimization(FontEmbedding.All);
            }
            else if (SettingsCreatePDF.NotEmbedFonts)
            {
                settingsTo.SetFontOptimization(FontEmbedding.No);
            }
            settingsTo.SetActionIfFontEmbedFailed(SettingsCreatePDF.OnEmbedFontsFails);
            settingsTo.SetEmbedBase14FontsState(SettingsCreatePDF.EmbedBaseFonts ? EnabledState.On : EnabledState.Off);

            //options view
            settingsTo.SetPageView(SettingsCreatePDF.DocumentLayout);
            // Zoom and start page complete the view options, after the page layout.
            settingsTo.SetPageZoom(SettingsCreatePDF.DocumentZoom);
            settingsTo.SetPageNumber(SettingsCreatePDF.OpenPageNumber);
        }

        /// <summary>
        /// AddPaneToTabPage
        /// </summary>
        /// <param name="dialog">dialog</param>
        /// <param name="tabPageId">tabPageId</param>
        /// <param name="pane">pane</param>
        /// <returns>UserControl</returns>
        private UserControl AddPaneToTabPage(AdvancedSettingsDialog dialog, string tabPageId, UserControl pane)
        {
            // A recursive search by control name; indexing [0] throws if no control has that name,
            // and if the match is not a TabPage the pane is not added but is still returned.
            var tabPage = dialog.Controls.Find(tabPageId, true)[0] as TabPage;
            if (tabPage != null)
            {
                tabPage.Controls.Add(pane);
            }
            return pane;
        }

        #endregion
    }
}
