/*
 * Holds the add-in's PDF creation and PDF security settings and runs conversions with them.
 * Settings come from ini-backed storage, from the PutOption methods or from the settings dialogs.
 * Each conversion makes a fresh creator from PDFCreatorFactory and copies onto it the security
 * settings, the creation settings, the host-specific settings and the document properties, in that
 * order, before calling Create. Output goes to the temporary folder of a ConvertedFileInfo; for
 * grouped output that folder survives until the item marked last in the package, when the
 * temporary PDF is moved to the target and the folder is deleted. CreatePDF and CreatePDFAndAttach
 * first run VerificationSettings, which can show dialogs and stops the run by returning false.
 * Failed creations are reported in message boxes, and results can be attached to a MAPI mail or an
 * Outlook mail item.
 */
namespace Welvitor.OfficeAddin.Net.AddinManager
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using System.Reflection;
    using NetOffice.OutlookApi.Enums;
    using NetOffice.OutlookApi;
    using Welvitor.PdfCommon.Net.Enums;
    using Welvitor.PdfCommon.Net.Enums.Creator;
    using Welvitor.PdfCommon.Net.Interfaces.Creator;
    using Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.Enums;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.Common.Utils;
    using Welvitor.OfficeAddin.Net.Connect;
    using Welvitor.OfficeAddin.Net.Convertor;
    using Welvitor.OfficeAddin.Net.OfficeDocumentProperties;
    using Welvitor.OfficeAddin.Net.Utils;
    using Welvitor.OfficeAddin.Net.Utils.SendFileTo;
    using Welvitor.OfficeAddin.Net.UI.Win32Forms;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// Base for host-specific managers. The constructor creates only the security settings, so
    /// SettingsCreatePDF must be assigned by a derived class or caller before any conversion,
    /// dialog, PutOptionCreatePDF or VerificationSettings call, since they all read it without a
    /// null check.
    /// </summary>
    public abstract class AddinManagerBase
    {
        private const string WelvitorOfficeAddinSecurePDFIni = "WelvitorOfficeAddinSecurePDF.ini";
        /// <summary>
        /// Storage for the security settings, built once from the ini file name above. It is
        /// readonly, so it stays the same object even when a cancelled security dialog replaces
        /// SettingsSecurePDF.
        /// </summary>
        protected readonly Welvitor.OfficeAddin.Net.Common.PDFSettings.ISettingsStorage SettingsSecurePDFStorage;

        public AddinManagerBase(ConnectBase connectBase)
        {
            ConnectBase = connectBase;

            SettingsSecurePDFStorage = new SettingsIniFile(WelvitorOfficeAddinSecurePDFIni);
            SettingsSecurePDF = new SettingsSecurePDF(SettingsSecurePDFStorage);
            // Enables visual styles for the process before this manager creates any dialog, so the
            // settings and security dialogs are drawn with the system theme.
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        public SettingsSecurePDF SettingsSecurePDF { get; private set; }
        public SettingsCreatePDF SettingsCreatePDF { get; set; }
        public ConnectBase ConnectBase { get; private set; }
        protected ISettingsStorage SettingsCreatePDFStorage { get; set; }
        /// <summary>
        /// When true, VerificationSettings skips the security dialog even with secure creation on,
        /// so the stored passwords and permissions are used as they are.
        /// </summary>
        public bool IsExternalCall;
        /// <summary>
        /// Holds creators made by ConvertFileToPDF(ConvertedFileInfo) while they work. Each one is
        /// removed again after Create returns, so ReleaseCreators only finds creators that are
        /// still running or whose run an exception cut short. Creators made by ConvertDocumentToPDF
        /// are never listed.
        /// </summary>
        private List<OfficeCreatorBase> PdfCreatorList = new List<OfficeCreatorBase>();

        /// <summary>
        /// Title given to the security and advanced settings dialogs.
        /// </summary>
        public string CaptionDialog = "Welvitor Pro Office Addin";
        public string ActiveDocumentFileName = "";

        /// <summary>
        /// Option numbers passed as integers to the PutOption methods. Numbering starts at 1 and
        /// follows declaration order, so PropertyTargetFolderType is 8,
        /// PropertyCenterWindowOnScreen 34 and PropertyRequireUserPassword 35, and inserting or
        /// reordering members shifts every later number callers pass. PutOptionCreatePDF takes 1 to
        /// 34, PutOptionSecurePDF takes 35 to 40, and both return false for 41 to 49.
        /// </summary>
        public enum Options
        {
            PropertyConvertLinks = 1,
            PropertyCreationSecure,
            PropertyPromptForFilename,
            PropertyOpenPDFFileAfterCreation,
            PropertyConvertDocumentSummary,
            PropertyCreationPDFA,
            PropertyTaggedPDF,
            PropertyTargetFolderType,
            PropertyTargetSpecificFolder,
            PropertyTargetRecentFolder,
            PropertyOptimization,
            PropertyColorToGrayscale,
            PropertyKeepOriginalDpiColor,
            PropertyDownsampleDpiColor,
            PropertyColorCompression,
            PropertyColorJpgQuality,
            PropertyGrayscaleToMonochrome,
            PropertyKeepOriginalDpiGrayscale,
            PropertyDownsampleDpiGrayscale,
            PropertyGrayscaleCompression,
            PropertyGrayscaleJpgQuality,
            PropertyKeepOriginalDpiMonochrome,
            PropertyDownsampleDpiMonochrome,
            PropertyMonochromeCompression,
            PropertySubsetFonts,
            PropertyEmbedAllFonts,
            PropertyNotEmbedFonts,
            PropertyOnEmbedFontsFails,
            PropertyEmbedBaseFonts,
            PropertyDocumentDisplay,
            PropertyDocumentLayout,
            PropertyDocumentZoom,
            PropertyOpenToPage,
            PropertyCenterWindowOnScreen,
            PropertyRequireUserPassword,
            PropertyUserPassword,
            PropertyRequireOwnerPassword,
            PropertyOwnerPassword,
            PropertyPermissionsBits,
            PropertyDocumentEncryption,
            PropertyConvertSheetsToBookmarks,
            PropertyPrintingView,
            PropertyEmbedAttachments,
            PropertyGroupingPDF,
            PropertyToolBarVisible,
            PropertyAddBookmarks,
            PropertyFrameSlides,
            PropertySlidesLayout,
            PropertyConvertHeadingStylesToBookmarks
        }

        /// <summary>
        /// Neither this method nor the next two is called in this class; derived managers implement
        /// them for their host.
        /// </summary>
        public abstract long GeneratePreProcessInfo(string xmlFileName, string optionFileName);
        public abstract object OpenDocument(string sFileName);
        public abstract bool PutOptionSpecific(int Option, object Value);
       
        /// <summary>
        /// Called by ShowAdvancedSettingsDialog right after the settings pane is put on its tab and
        /// before pane sizes are measured, so anything it adds to the pane counts toward the dialog
        /// size.
        /// </summary>
        protected abstract void LoadSpecificSettings(SettingsPane settingsPane);
        /// <summary>
        /// Called by both conversion methods after the shared creation settings. Whatever it sets
        /// on the creator overrides them, and the document properties extractor, which runs
        /// afterwards, can override it in turn.
        /// </summary>
        protected abstract void ApplySpecificSettings(OfficeCreatorBase pdfCreator);

        /// <summary>
        /// Checked last in VerificationSettings; false stops the run.
        /// </summary>
        public abstract bool ActiveDocumentExists();

        /// <summary>
        /// Builds one Name=value line per public property of the settings object, reading values by
        /// reflection and writing null as the word null; for example, two flags give
        /// "ConvertLinks=True\nCreationPDFA=False\n". Any exception, including one from a null
        /// argument or a throwing getter, is traced, and the whole result becomes an empty string
        /// rather than the lines read so far.
        /// </summary>
        public string DumpClass(SettingsBase objClass)
        {
            string optionsName = "";
            using (StackTracer st = new StackTracer("AddinManagerBase::DumpClass", new object[] { objClass }))
            {
                try
                {
                    PropertyInfo[] p = objClass.GetType().GetProperties();
                    foreach (PropertyInfo pi in p)
                    {
                        object val = pi.GetValue(objClass, null);
                        string valString = val != null ? val.ToString() : "null";
                        optionsName += pi.Name + "=" + valString + "\n";
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return string.Empty;
                }
            }

            return optionsName;
        }

        /// <summary>
        /// Security dump first, then creation dump. Because DumpClass returns an empty string on
        /// failure, an unset SettingsCreatePDF adds nothing instead of throwing.
        /// </summary>
        public string DumpOptions()
        {
            string optionsName = "";
            optionsName += DumpClass(SettingsSecurePDF);
            optionsName += DumpClass(SettingsCreatePDF);

            return optionsName;
        }

        /// <summary>
        /// Optimizes the details for a document.
        /// </summary>
        /// <param name="xmlFileName">xml file name</param>
        /// <param name="convertLinks">bool to convert links, base on the users preferences.</param>
        /// <param name="convertHeadings">bool to convert links, base on the users preferences.</param>
        /// <returns>HResult state code. S_OK(0) to indicate success </returns>
        public virtual long GeneratePreProcessInfoSharp(string xmlFileName, bool convertLinks, bool convertHeadings)
        {
            return ConnectBase.E_FAIL;
        }

        /// <summary>
        /// Opens the  current document
        /// </summary>
        /// <param name="sFileName">The file name(s)</param>
        /// <returns>The current document</returns>        
        public virtual object OpenDocument(string[] sFileName)
        {
            return null;
        }

        /// <summary>
        /// SetOption
        /// </summary>
        /// <param name="Option">The option.</param>
        /// <param name="Value">The value.</param>
        /// <returns>false = Option does not exists.</returns>        
        public bool SetOption(string Option, object Value)
        {
            using (var sTracer = new StackTracer("AddinManagerBase::SetOption", Option))
            {
                try
                {
                    if (SettingsCreatePDF.SetOption(Option, Value))
                    {
                        return true;
                    }
                    if (SettingsSecurePDF.SetOption(Option, Value))
                    {
                        return true;
                    }                    
                    return false;
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets one creation option from an untyped value, for callers that only know the option
        /// number. Returns false for numbers outside 1 to 34 and for values of the wrong kind,
        /// keeping the previous value. The change stays in memory; nothing is saved here.
        /// </summary>
        public bool PutOptionCreatePDF(int Option, object Value)
        {
            using (StackTracer st = new StackTracer("AddinManagerBase::PutOptionCreatePDF", new object[] { Option, Value }))
            {
                try
                {
                    // Boolean options unbox directly, so the value must be a boxed bool. A boxed
                    // int 1, the string "true" or null throws, and the catch turns that into
                    // false.
                    switch ((Options)Option)
                    {
                        case Options.PropertyConvertLinks:
                            SettingsCreatePDF.ConvertLinks = (bool)Value;
                            break;
                        case Options.PropertyCreationSecure:
                            SettingsCreatePDF.CreationSecure = (bool)Value;
                            break;
                        case Options.PropertyPromptForFilename:
                            SettingsCreatePDF.PromptForFilename = (bool)Value;
                            break;
                        case Options.PropertyOpenPDFFileAfterCreation:
                            SettingsCreatePDF.OpenPDFFileAfterCreation = (bool)Value;
                            break;
                        case Options.PropertyConvertDocumentSummary:
                            SettingsCreatePDF.ConvertDocumentSummary = (bool)Value;
                            break;
                        case Options.PropertyCreationPDFA:
                            SettingsCreatePDF.CreationPDFA = (bool)Value;
                            break;
                        case Options.PropertyTaggedPDF:
                            SettingsCreatePDF.CreationTaggedPDF = (bool)Value;
                            break;
                        case Options.PropertyTargetFolderType:
                            // Enum options go through Enum.ToObject, which accepts any boxed
                            // integral or enum value without checking that the number is defined,
                            // so 99 is stored as an undefined member. A string value throws and
                            // yields false.
                            SettingsCreatePDF.TargetFolderType = (PDFTargetFolderType)Enum.ToObject(typeof(PDFTargetFolderType), Value);
                            break;
                        case Options.PropertyTargetSpecificFolder:
                            // Text options use ToString, so any non-null value is accepted; null
                            // throws and yields false.
                            SettingsCreatePDF.TargetSpecificFolder = Value.ToString();
                            break;
                        case Options.PropertyTargetRecentFolder:
                            SettingsCreatePDF.TargetRecentFolder = Value.ToString();
                            break;
                        case Options.PropertyOptimization:
                            SettingsCreatePDF.DocumentOptimization = (Optimization)Enum.ToObject(typeof(Optimization), Value);
                            break;
                        case Options.PropertyColorToGrayscale:
                            SettingsCreatePDF.ColorToGrayscale = (bool)Value;
                            break;
                        case Options.PropertyKeepOriginalDpiColor:
                            SettingsCreatePDF.KeepOriginalDpiColor = (bool)Value;
                            break;
                        case Options.PropertyDownsampleDpiColor:
                            SettingsCreatePDF.DownsampleDpiColor = (DpiDownsample)Enum.ToObject(typeof(DpiDownsample), Value);
                            break;
                        case Options.PropertyColorCompression:
                            SettingsCreatePDF.ColorCompression = (CompressionAlgorithm)Enum.ToObject(typeof(CompressionAlgorithm), Value);
                            break;
                        case Options.PropertyColorJpgQuality:
                            SettingsCreatePDF.ColorJpgQuality = (JpgQuality)Enum.ToObject(typeof(JpgQuality), Value);
                            break;
                        case Options.PropertyGrayscaleToMonochrome:
                            SettingsCreatePDF.GrayscaleToMonochrome = (bool)Value;
                            break;
                        case Options.PropertyKeepOriginalDpiGrayscale:
                            SettingsCreatePDF.KeepOriginalDpiGrayscale = (bool)Value;
                            break;
                        case Options.PropertyDownsampleDpiGrayscale:
                            SettingsCreatePDF.DownsampleDpiGrayscale = (DpiDownsample)Enum.ToObject(typeof(DpiDownsample), Value);
                            break;
                        case Options.PropertyGrayscaleCompression:
                            SettingsCreatePDF.GrayscaleCompression = (CompressionAlgorithm)Enum.ToObject(typeof(CompressionAlgorithm), Value);
                            break;
                        case Options.PropertyGrayscaleJpgQuality:
                            SettingsCreatePDF.GrayscaleJpgQuality = (JpgQuality)Enum.ToObject(typeof(JpgQuality), Value);
                            break;
                        case Options.PropertyKeepOriginalDpiMonochrome:
                            SettingsCreatePDF.KeepOriginalDpiMonochrome = (bool)Value;
                            break;
                        case Options.PropertyDownsampleDpiMonochrome:
                            SettingsCreatePDF.DownsampleDpiMonochrome = (DpiDownsample)Enum.ToObject(typeof(DpiDownsample), Value);
                            break;
                        case Options.PropertyMonochromeCompression:
                            SettingsCreatePDF.MonochromeCompression = (CompressionAlgorithm)Enum.ToObject(typeof(CompressionAlgorithm), Value);
                            break;
                        case Options.PropertySubsetFonts:
                            SettingsCreatePDF.SubsetFonts = (bool)Value;
                            break;
                        case Options.PropertyEmbedAllFonts:
                            SettingsCreatePDF.EmbedAllFonts = (bool)Value;
                            break;
                        case Options.PropertyNotEmbedFonts:
                            SettingsCreatePDF.NotEmbedFonts = (bool)Value;
                            break;
                        case Options.PropertyOnEmbedFontsFails:
                            SettingsCreatePDF.OnEmbedFontsFails = (FontEmbeddingFail)Enum.ToObject(typeof(FontEmbeddingFail), Value);
                            break;
                        case Options.PropertyEmbedBaseFonts:
                            SettingsCreatePDF.EmbedBaseFonts = (bool)Value;
                            break;
                        case Options.PropertyDocumentDisplay:
                            SettingsCreatePDF.DocumentDisplay = (OpenPageMode)Enum.ToObject(typeof(OpenPageMode), Value);
                            break;
                        case Options.PropertyDocumentLayout:
                            SettingsCreatePDF.DocumentLayout = (PageLayout)Enum.ToObject(typeof(PageLayout), Value);
                            break;
                        case Options.PropertyDocumentZoom:
                            SettingsCreatePDF.DocumentZoom = (PageZoom)Enum.ToObject(typeof(PageZoom), Value);
                            break;
                        case Options.PropertyOpenToPage:
                            // Parsed from the text form, so both 3 and "3" work. A negative or
                            // non-numeric value throws OverflowException or FormatException, and
                            // the method returns false with the old page number kept.
                            SettingsCreatePDF.OpenPageNumber = UInt32.Parse(Value.ToString());
                            break;
                        case Options.PropertyCenterWindowOnScreen:
                             SettingsCreatePDF.CenterWindowOnScreen = (bool)Value;
                             break;
                        // Security numbers 35 to 40 also land here and are refused; they belong to
                        // PutOptionSecurePDF.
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

        /// <summary>
        /// Counterpart of PutOptionCreatePDF for options 35 to 40, with the same conversion rules.
        /// Flags must be boxed bools, passwords take any non-null value through ToString, and
        /// permissions and encryption go through Enum.ToObject without range checks. In this class
        /// only ShowSecureSettingsDialog saves the security settings.
        /// </summary>
        public bool PutOptionSecurePDF(int Option, object Value)
        {
            using (StackTracer st = new StackTracer("AddinManagerBase::PutOptionSecurePDF", new object[] { Option }))
            {
                try
                {
                    switch ((Options)Option)
                    {
                        case Options.PropertyRequireUserPassword:
                            SettingsSecurePDF.RequireUserPassword = (bool)Value;
                            break;
                        case Options.PropertyUserPassword:
                            SettingsSecurePDF.UserPassword = Value.ToString();
                            break;
                        case Options.PropertyRequireOwnerPassword:
                            SettingsSecurePDF.RequireOwnerPassword = (bool)Value;
                            break;
                        case Options.PropertyOwnerPassword:
                            SettingsSecurePDF.OwnerPassword = Value.ToString();
                            break;
                        case Options.PropertyPermissionsBits:
                            SettingsSecurePDF.PermissionsBits = (Restrictions)Enum.ToObject(typeof(Restrictions), Value);
                            break;
                        case Options.PropertyDocumentEncryption:
                            SettingsSecurePDF.DocumentEncryption = (EncryptionLevel)Enum.ToObject(typeof(EncryptionLevel), Value);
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

        /// <summary>
        /// Runs before every creation. It resets the custom page form list, settles a conflict
        /// between PDF/A and secure output, asks for security settings when needed, and checks that
        /// a document is open. False stops the creation.
        /// </summary>
        protected virtual bool VerificationSettings()
        {
            // Drops forms left from an earlier run, so ConvertDocumentToPDF only registers forms
            // added for this run.
            SettingsCreatePDF.CustomPageForms.Clear();
            // PDF/A and security together are refused. On OK, security is switched off and the
            // change is saved; on Cancel, the whole creation stops.
            if(SettingsCreatePDF.CreationPDFA && SettingsCreatePDF.CreationSecure )
            {    
                string info = string.Format("{0}", Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Info_PdfARemoveSecurity);
                DialogResult msgBoxResult = MessageBox.Show(info, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if(DialogResult.OK == msgBoxResult)
                {
                    SettingsCreatePDF.CreationSecure = false;
                    SettingsCreatePDF.Save();

                    // Refreshes only the secure checkbox so the ribbon shows the setting just
                    // switched off. The ribbon may not be loaded, hence the null check.
                    if (null != ConnectBase.RibbonUi)
                        ConnectBase.RibbonUi.InvalidateControl("Creation_Secure_CheckBox");
                }
                else
                {
                    Tracer.Instance.TraceWL3("Creation canceled: CreationPDFA and CreationSecure settings both enabled");
                    return false;
                }
            }

            // Reads as (not external and secure and dialog cancelled) or no active document. The
            // dialog appears only for interactive runs with security on, and short-circuiting
            // skips ActiveDocumentExists once the dialog was cancelled. Example: IsExternalCall
            // true, secure on and a document open gives true without any dialog.
            if (!IsExternalCall && SettingsCreatePDF.CreationSecure && !ShowSecureSettingsDialog() ||
                !ActiveDocumentExists())
            {
                Tracer.Instance.TraceWL3("ShowSecureSettingsDialog canceled or ActiveDocumentExists fail.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Virtual; here it only validates and converts nothing.
        /// </summary>
        public virtual bool CreatePDF()
        {
            return VerificationSettings();
        }
        /// <summary>
        /// Virtual; like CreatePDF, it only validates here.
        /// </summary>
        public virtual bool CreatePDFAndAttach()
        {
            return VerificationSettings();
        }

        /// <summary>
        /// Converts a file on disk by copying it to cfi.TempFullName and passing only the copy to
        /// the converter. Returns false without touching anything when either argument is null or
        /// the source is missing. Otherwise the finally block publishes the result for single
        /// output or the last package item: it deletes an existing target PDF, moves the temporary
        /// PDF into place and removes the whole temporary folder.
        /// </summary>
        public bool ConvertFileToPDF(string sourceFullName, ConvertedFileInfo cfi)
        {
            bool ret = false;
            using(StackTracer st = new StackTracer("AddinManagerBase.ConvertFileToPDF", sourceFullName, cfi))
            {
                if (cfi == null || sourceFullName == null || !File.Exists(sourceFullName))
                {
                    return false;
                }

                try
                {
                    // File.Copy does not overwrite, so a file already at TempFullName makes it
                    // throw. The exception reaches the caller after the finally block has run.
                    File.Copy(sourceFullName, cfi.TempFullName);
                    ret = File.Exists(cfi.TempFullName) && ConvertTempFileToPDF(cfi);
                }
                finally
                {
                    // For grouped output only the last item publishes; earlier items leave the
                    // temporary folder, so later all-in-one items find the existing temporary PDF
                    // and append to it. The second half repeats the None test, so the condition
                    // amounts to None or IsLastInPackage.
                    if (cfi.MultipleEmailsTo == GroupingPDF.None ||
                        (cfi.MultipleEmailsTo != GroupingPDF.None && cfi.IsLastInPackage))
                    {
                        if (File.Exists(cfi.TargetFullName))
                        {
                            // Clears the target path so the new PDF can be moved there.
                            File.Delete(cfi.TargetFullName);
                        }

                        cfi.MoveTempPDFToTargetPDF();
                        Directory.Delete(cfi.TempFolder, true);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Converts the file already placed at cfi.TempFullName and deletes that input afterwards,
        /// even if conversion throws. A missing file, or one without an extension, returns false
        /// before any conversion.
        /// </summary>
        public bool ConvertTempFileToPDF(ConvertedFileInfo cfi)
        {
            using (StackTracer st = new StackTracer("AddinManagerBase.ConvertTempFileToPDF", cfi))
            {
                bool ret = default(bool);
                if (cfi == null)
                {
                    return false;
                }

                string sourceFullName = cfi.TempFullName;
                // Used only to check that an extension exists: "report" is refused and
                // "report.DOCX" passes.
                string sourceExtension = Path.GetExtension(sourceFullName.ToLower());
                if (!File.Exists(sourceFullName) || string.IsNullOrEmpty(sourceExtension))
                {
                    return false;
                }

                try
                {
                    ret = ConvertFileToPDF(cfi);
                }
                finally
                {
                    // Compares file names only, not folders, so input temp\a.pdf and target
                    // out\a.pdf count as equal and the input is kept.
                    if (Path.GetFileName(sourceFullName) != Path.GetFileName(cfi.TargetFullName))
                    {
                        File.Delete(sourceFullName);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Converts cfi.TempFullName with a fresh creator; the caller moves the resulting file to
        /// the target later. Settings go on in a fixed order (security, tagging, creation settings,
        /// host-specific settings, then document properties), so each later step can override
        /// earlier ones on the same creator. Returns true when Create succeeded and the PDF exists,
        /// or, for a portfolio, when the portfolio file exists.
        /// </summary>
        public bool ConvertFileToPDF(ConvertedFileInfo cfi)
        {
            GroupingPDF multipleEmails = cfi.MultipleEmailsTo;
            // Portfolio items render to TempPDFFullName; all other output uses the target's file
            // name inside TempFolder, e.g. target C:\out\a.pdf with TempFolder T gives T\a.pdf.
            string pdfFullPath = (GroupingPDF.PDFPortfolio == multipleEmails) ? 
                                  cfi.TempPDFFullName : Path.Combine(cfi.TempFolder, Path.GetFileName(cfi.TargetFullName));
            string fullName = cfi.TempFullName;
            bool lastInPackage = cfi.IsLastInPackage;
            bool result = false;

            using (StackTracer st = new StackTracer("AddinManagerBase.ConvertFileToPDF", pdfFullPath, fullName, lastInPackage))
            {
                if (File.Exists(fullName))
                {
                    using (OfficeCreatorBase pdfCreator = PDFCreatorFactory.MakePDFCreator(this))
                    {
                        pdfCreator.KissmetricParam = Welvitor.OfficeAddin.Net.Common.Utils.CultureHelper.CurrentCultureLangName;
                        // Listed while working so ReleaseCreators can dispose it from outside if
                        // the run does not finish.
                        PdfCreatorList.Add(pdfCreator);

                        CreationResult state = CreationResult.None;
                        string fileNameToCreate = fullName;
                        string pdfConvertedFullName = pdfFullPath;

                        pdfCreator.TargetPath = pdfConvertedFullName;
                        pdfCreator.ProgressChanged += CreatorProgressChanged;

                        // All-in-one appends when an earlier package item already produced the
                        // temporary PDF. The first item, and every other grouping, overwrites.
                        if (GroupingPDF.AllInOne == multipleEmails && File.Exists(pdfConvertedFullName))
                        {
                            pdfCreator.TargetFileAction = FileActionType.Append_End;
                        }
                        else
                        {
                            pdfCreator.TargetFileAction = FileActionType.Overwrite;
                        }

                        if (GroupingPDF.PDFPortfolio == multipleEmails)
                        {
                            // Names the package file whose existence decides success below, while
                            // this item's own temporary PDF is deleted after Create.
                            pdfCreator.PortfolioTargetPath = cfi.TargetTempPortfolioFileName;
                        }

                        if (SettingsCreatePDF.CreationSecure)
                        {
                            // Security goes only to single output or the last package item, so an
                            // appended all-in-one PDF gets its protection when the final part is
                            // added.
                            if (multipleEmails == GroupingPDF.None ||
                                lastInPackage == true)
                            {
                                ApplySecurePDFSettings(pdfCreator);
                            }
                        }

                        // Tagging is on for every single and portfolio item but, for all-in-one,
                        // only for the last item.
                        pdfCreator.TaggedPDF = (SettingsCreatePDF.CreationTaggedPDF && ((GroupingPDF.AllInOne != multipleEmails) || lastInPackage)) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
                        ApplyCreatePDFSettings(pdfCreator);

                        ApplySpecificSettings(pdfCreator);

                        // The extractor is chosen from the file name and can be null; document
                        // properties then stay as set above.
                        PropertiesExtractor pExtractor = PropertiesExtractorFactory.MakePropertiesExtractor(fileNameToCreate);
                        if (null != pExtractor)
                        {
                            pExtractor.ApplyToPDFCreator(pdfCreator, this);
                        }

                        state = pdfCreator.Create(fileNameToCreate);

                        // For a portfolio, an existing package file counts as success even when
                        // this item's Create reported a failure, and no error box is shown then.
                        bool isPackageCreated = (GroupingPDF.PDFPortfolio == (cfi.MultipleEmailsTo) &&
                                        File.Exists(cfi.TargetTempPortfolioFileName));

                        if (state != CreationResult.Success && !isPackageCreated)
                        {
                            // Example: Create returns Timeout for a single file; the timeout
                            // message is shown and result is false.
                            ShowCreationResult(state);
                        }

                        Console.WriteLine("Conversion state: {0}", state.ToString());
                        // Success also needs the PDF on disk: Success without a file still
                        // gives false. This is evaluated before the portfolio deletion below.
                        result = (state == CreationResult.Success && File.Exists(pdfConvertedFullName)) || isPackageCreated;

                        if (GroupingPDF.PDFPortfolio == cfi.MultipleEmailsTo)
                        {
                            // A portfolio item needs its temporary PDF only while Create builds
                            // the package, so the file is removed now.
                            File.Delete(pdfConvertedFullName);
                        }

                        // Skipped if anything above throws, which leaves the disposed creator in
                        // the list for ReleaseCreators.
                        PdfCreatorList.Remove(pdfCreator);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Disposes every creator still in PdfCreatorList, tracing any that throws and carrying on
        /// with the rest. The outer catch traces errors from walking the list itself, such as the
        /// list changing during the loop. The list is not cleared, and the result is always true.
        /// </summary>
        public bool ReleaseCreators()
        {
            using (StackTracer st = new StackTracer("AddinManagerBase.ReleaseCreators"))
            {
                try
                {
                    foreach (var pdfCreator in PdfCreatorList)
                    {
                        try
                        {
                            pdfCreator.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Tracer.Instance.TraceWL3("Exception:  Cannot dispose PdfCreator {0}; ExceptionMessage: {1}", pdfCreator.ToString(), ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception:  {0}", ex.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow as ConvertFileToPDF(ConvertedFileInfo), but the creator prints an open host
        /// document object, and custom paper sizes are registered on the creator's printer around
        /// the call. This method's finally block also does the publishing and clean-up that
        /// ConvertFileToPDF(string, ConvertedFileInfo) does in its own.
        /// </summary>
        public bool ConvertDocumentToPDF(object SourceDocument, ConvertedFileInfo cfi)
        {
            GroupingPDF multipleEmails = cfi.MultipleEmailsTo;
            string pdfFullPath = (GroupingPDF.PDFPortfolio == multipleEmails) ?
                                  cfi.TempPDFFullName : Path.Combine(cfi.TempFolder, Path.GetFileName(cfi.TargetFullName));
            string fullName = cfi.TempFullName;
            bool lastInPackage = cfi.IsLastInPackage;
            bool result = false;

            using (StackTracer st = new StackTracer("AddinManagerBase.ConvertDocumentToPDF", cfi.TargetFullName, SourceDocument, lastInPackage))
            {
                if (SourceDocument != null)
                {
                    CreationResult state = CreationResult.None;
                    string pdfConvertedFullName = pdfFullPath;
                    string printerName = string.Empty;
                    try
                    {
                        using (OfficeCreatorBase pdfCreator = PDFCreatorFactory.MakePDFCreator(this))
                        {
                            // Read first so the finally block removes forms from the same printer
                            // they were added to. It stays empty if the creator cannot be made.
                            printerName = pdfCreator.PrinterName;

                            pdfCreator.TargetPath = pdfConvertedFullName;
                            pdfCreator.ProgressChanged += CreatorProgressChanged;

                            // Same append rule as for files: all-in-one appends once the temporary
                            // PDF exists, otherwise it overwrites.
                            if (GroupingPDF.AllInOne == multipleEmails && File.Exists(pdfConvertedFullName))
                            {
                                pdfCreator.TargetFileAction = FileActionType.Append_End;
                            }
                            else
                            {
                                pdfCreator.TargetFileAction = FileActionType.Overwrite;
                            }

                            if (GroupingPDF.PDFPortfolio == multipleEmails)
                            {
                                pdfCreator.PortfolioTargetPath = cfi.TargetTempPortfolioFileName;
                            }

                            if (SettingsCreatePDF.CreationSecure)
                            {
                                // Security only on single output or the last package item, as in
                                // the file conversion.
                                if (multipleEmails == GroupingPDF.None ||
                                    lastInPackage == true)
                                {
                                    ApplySecurePDFSettings(pdfCreator);
                                }
                            }

                            // Unlike the file path, tagging here is on for single output and for
                            // the last item of any package, portfolio included, so portfolio item
                            // 2 of 3 gets no tags.
                            pdfCreator.TaggedPDF = (SettingsCreatePDF.CreationTaggedPDF && ((GroupingPDF.None == multipleEmails) || lastInPackage)) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
                            ApplyCreatePDFSettings(pdfCreator);

                            ApplySpecificSettings(pdfCreator);

                            // The extractor is chosen from the document object and can be null.
                            PropertiesExtractor pExtractor = PropertiesExtractorFactory.MakePropertiesExtractor(SourceDocument);
                            if (null != pExtractor)
                            {
                                pExtractor.ApplyToPDFCreator(pdfCreator, this);
                            }

                            // Each collected form is added to the printer before Create so its
                            // page size is available while printing; the finally block deletes it
                            // again.
                            foreach (var cpf in SettingsCreatePDF.CustomPageForms)
                            {
                                CustomPrintForm.AddCustomPaperSize(printerName, cpf.Name, cpf.Width, cpf.Height);
                            }

                            state = pdfCreator.Create(SourceDocument);

                            // As for files, an existing portfolio file counts as success and
                            // suppresses the error box.
                            bool isPackageCreated = (GroupingPDF.PDFPortfolio == (cfi.MultipleEmailsTo) &&
                                            File.Exists(cfi.TargetTempPortfolioFileName));

                            if (state != CreationResult.Success && !isPackageCreated)
                            {
                                ShowCreationResult(state);
                            }

                            Console.WriteLine("Conversion state: {0}", state.ToString());
                            result = (state == CreationResult.Success && File.Exists(pdfConvertedFullName)) || isPackageCreated;
                        }
                    }
                    finally 
                    {
                        // Forms are removed and the list is cleared even on failure, so none stays
                        // on the printer or carries over to the next document.
                        foreach (var cpf in SettingsCreatePDF.CustomPageForms)
                        {
                            CustomPrintForm.DeleteCustomForm(printerName, cpf.Name);
                        }

                        SettingsCreatePDF.CustomPageForms.Clear();

                        if (GroupingPDF.PDFPortfolio == cfi.MultipleEmailsTo)
                        {
                            File.Delete(pdfConvertedFullName);
                        }

                        // Publishes only for single output or the last package item; earlier items
                        // keep the temporary folder so later ones can append.
                        if (cfi.MultipleEmailsTo == GroupingPDF.None ||
                            (cfi.MultipleEmailsTo != GroupingPDF.None && cfi.IsLastInPackage))
                        {
                            if (File.Exists(cfi.TargetFullName))
                            {
                                File.Delete(cfi.TargetFullName);
                            }

                            cfi.MoveTempPDFToTargetPDF();
                            Directory.Delete(cfi.TempFolder, true);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the security dialog on the current SettingsSecurePDF and saves on OK. On any other
        /// result the property is set to a clone of the snapshot taken before the dialog opened,
        /// dropping whatever the dialog changed. Returns whether the user confirmed.
        /// </summary>
        public bool ShowSecureSettingsDialog()
        {
            CreateSecureDialog createSecureDialog = new CreateSecureDialog(SettingsSecurePDF);
            createSecureDialog.Text = CaptionDialog;
            var initSettings = SettingsSecurePDF.Clone();
            DialogResult res = createSecureDialog.ShowDialog();
            createSecureDialog.Dispose();
            if (res == DialogResult.OK)
            {
                SettingsSecurePDF.Save();
            }
            else
            {
                SettingsSecurePDF = initSettings.Clone();
            }

            return res == DialogResult.OK;
        }

        /// <summary>
        /// Saves the creation settings first, so the Load on cancel brings back exactly the state
        /// from when the dialog opened, since the panes are given SettingsCreatePDF itself. On OK
        /// the settings are saved and the whole ribbon is invalidated so every control shows the
        /// new values.
        /// </summary>
        public bool ShowAdvancedSettingsDialog()
        {
            SettingsCreatePDF.Save();

            AdvancedSettingsDialog advancedSettingsDialog = new AdvancedSettingsDialog();
            advancedSettingsDialog.Text = CaptionDialog;
            // The pane is told whether this manager is the Outlook one, then host-specific options
            // are loaded into it.
            SettingsPane settingsPane = (SettingsPane)AddPaneToTabPage(advancedSettingsDialog, "tabPageSettings", new SettingsPane(SettingsCreatePDF, this is AddinManagerOutlook));
            
            LoadSpecificSettings(settingsPane);

            System.Windows.Forms.UserControl optimization = AddPaneToTabPage(advancedSettingsDialog, "tabPageOptimization", new OptimizationPane(SettingsCreatePDF));
            System.Windows.Forms.UserControl view = AddPaneToTabPage(advancedSettingsDialog, "tabPageView", new ViewPane(SettingsCreatePDF));

            // The part of the tab control's size not available to pages: its frame and tab strip.
            Size padding = advancedSettingsDialog.tabControl.Size - advancedSettingsDialog.tabControl.DisplayRectangle.Size;

            // Sizes the tab control to the widest and the tallest of the three panes plus that
            // padding; e.g. widths 420, 380, 450, heights 300, 360, 310 and padding 8 by 30 give
            // 458 by 390.
            Size newTabSize = new Size(((settingsPane.Size.Width > optimization.Size.Width) ?
                                       ((settingsPane.Size.Width > view.Size.Width) ? settingsPane.Size.Width : view.Size.Width) :
                                       ((optimization.Size.Width > view.Size.Width) ? optimization.Size.Width : view.Size.Width)) + padding.Width,
                                       ((settingsPane.Size.Height > optimization.Size.Height) ?
                                       ((settingsPane.Size.Height > view.Size.Height) ? settingsPane.Size.Height : view.Size.Height) :
                                       ((optimization.Size.Height > view.Size.Height) ? optimization.Size.Height : view.Size.Height)) + padding.Height
                                     );

            // Undocked first because a docked control ignores an explicit size; once the size is
            // set, the panes and the tab control are docked to fill again.
            advancedSettingsDialog.tabControl.Dock = DockStyle.None;
            advancedSettingsDialog.tabControl.Size = newTabSize;

            settingsPane.Dock = DockStyle.Fill;
            optimization.Dock = DockStyle.Fill;
            view.Dock = DockStyle.Fill;
            advancedSettingsDialog.tabControl.Dock = DockStyle.Fill;

            DialogResult DR = advancedSettingsDialog.ShowDialog();
            advancedSettingsDialog.Dispose();

            if (DR == DialogResult.OK)
            {
                SettingsCreatePDF.Save();

                if (null != ConnectBase.RibbonUi)
                    ConnectBase.RibbonUi.Invalidate();
            }
            else
            {
                // Cancel reloads the state saved on opening, discarding whatever the panes
                // changed.
                SettingsCreatePDF.Load();
            }
            return (DR == DialogResult.OK);
        }
                
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        public bool AllowableExtToCreatePDF(string ext)
        {
            return (ext != null && !ext.Equals(".exe") && !ext.Equals(".dll"));
        }
        /// <summary>
        /// Adds every path as an attachment of one MAPI message, then opens the mail window with
        /// two empty strings as the remaining arguments. Any failure is shown to the user with the
        /// exception message and traced; nothing is returned to the caller.
        /// </summary>
        protected virtual void AttachToEmail(List<string> fileList)
        {
            using (StackTracer st = new StackTracer("AttachToEmail"))
            {
                try
                {
                    MAPI mapi = new MAPI();
                    foreach (string path in fileList)
                    {
                        mapi.AddAttachment(path);
                    }
                    mapi.SendMailPopup("", "");
                }
                catch (Exception ex)
                {
                    // The error text, a blank line, then the exception message.
                    string msg = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Converts a list of files into targetFolder through ListOfFileConvertor and returns the
        /// PDF paths it reports. With disableOpenAfterCreation, opening each PDF after creation is
        /// switched off during conversion and restored once Convert returns or throws, so a batch
        /// does not open every result.
        /// </summary>
        protected List<string> CreatePDF(List<string> sourceFileNames, string targetFolder, bool disableOpenAfterCreation)
        {
            bool keepOpenAfterCreationProp = SettingsCreatePDF.OpenPDFFileAfterCreation;
            SettingsCreatePDF.OpenPDFFileAfterCreation = keepOpenAfterCreationProp && !disableOpenAfterCreation;

            ListOfFileConvertor convertor = new ListOfFileConvertor(sourceFileNames, SettingsCreatePDF, this, targetFolder);

            try
            {
                return convertor.Convert();
            }
            finally
            {
                SettingsCreatePDF.OpenPDFFileAfterCreation = keepOpenAfterCreationProp;
            }
        }

        /// <summary>
        /// Same as the file-list overload, but for open host documents through
        /// ListOfDocumentConvertor.
        /// </summary>
        protected List<string> CreatePDF(List<object> sourceDocuments, string targetFolder, bool disableOpenAfterCreation)
        {
            bool keepOpenAfterCreationProp = SettingsCreatePDF.OpenPDFFileAfterCreation;
            SettingsCreatePDF.OpenPDFFileAfterCreation = keepOpenAfterCreationProp && !disableOpenAfterCreation;

            ListOfDocumentConvertor convertor = new ListOfDocumentConvertor(sourceDocuments, SettingsCreatePDF, this, targetFolder);

            try
            {
                return convertor.Convert();
            }
            finally
            {
                SettingsCreatePDF.OpenPDFFileAfterCreation = keepOpenAfterCreationProp;
            }
        }

        /// <summary>
        /// Attaches the file by value, so the mail carries its own copy, then saves the item and
        /// displays it without blocking: Display(false) returns at once. Errors are shown to the
        /// user with the exception message and traced, as in the other overload.
        /// </summary>
        protected void AttachToEmail(string fileName,  MailItem mailItem)
        {
            using (StackTracer st = new StackTracer("AttachFileToEmail", fileName, mailItem))
            {
                try
                {
                    mailItem.Attachments.Add(fileName, OlAttachmentType.olByValue, Type.Missing, Type.Missing);
                    mailItem.Save();
                    mailItem.Display(false);
                }
                catch (Exception ex)
                {
                    string msg = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                    MessageBox.Show(msg, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Maps a failed creation result to its message and shows it in an error box. Any result
        /// without its own case, including unknown values, gets the generic creation error text.
        /// </summary>
        private void ShowCreationResult(CreationResult state)
        {
            string msg = string.Empty;
            switch (state)
            {
                case CreationResult.BadData: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_BadData; break;
                case CreationResult.Canceled: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_Canceled; break;
                case CreationResult.Fail: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_Failed; break;
                case CreationResult.None: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_None; break;
                case CreationResult.NothingToPrint: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_NothingToPrint; break;
                case CreationResult.PdfANotCompliant: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_PdfANotCompliant; break;
                case CreationResult.Timeout: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_Timeout; break;
                default: msg = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_Creation_Error; break;
            }
            MessageBox.Show(msg, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Writes progress to the console as the number in invariant culture followed directly by
        /// the status text with no separator, so progress 40 with status Printing gives 40Printing.
        /// </summary>
        void CreatorProgressChanged(object sender, ProgressEventArgs e)
        {
            string msg = e.Progress.ToString(System.Globalization.CultureInfo.InvariantCulture) + e.StatusText;
            Console.WriteLine(msg);
        }

        /// <summary>
        /// Copies the six security values onto the creator, turning the two require flags into
        /// NativeVariantBoolean. Passwords are passed as stored even when their require flag is
        /// off.
        /// </summary>
        private void ApplySecurePDFSettings(OfficeCreatorBase pdfCreator)
        {
            pdfCreator.DocumentEncryption = SettingsSecurePDF.DocumentEncryption;
            pdfCreator.RequireUserPassword = (SettingsSecurePDF.RequireUserPassword) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.UserPassword = SettingsSecurePDF.UserPassword;
            pdfCreator.RequireOwnerPassword = (SettingsSecurePDF.RequireOwnerPassword) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.OwnerPassword = SettingsSecurePDF.OwnerPassword;
            pdfCreator.PermissionsBits = SettingsSecurePDF.PermissionsBits;
        }

        /// <summary>
        /// Copies the creation settings onto the creator, with flags turned into
        /// NativeVariantBoolean. PDF/A selects the PDF/A-1a target type, otherwise plain PDF.
        /// Author, title and subject are copied only when ConvertDocumentSummary is on; otherwise
        /// the creator keeps its own values.
        /// </summary>
        private void ApplyCreatePDFSettings(OfficeCreatorBase pdfCreator)
        {
            pdfCreator.TargetType = (SettingsCreatePDF.CreationPDFA) ? SaveAsType.PdfA : SaveAsType.Pdf;
            if (SettingsCreatePDF.ConvertDocumentSummary)
            {
                pdfCreator.DocumentAuthor = SettingsCreatePDF.DocumentAuthor;
                pdfCreator.DocumentTitle = SettingsCreatePDF.DocumentTitle;
                pdfCreator.DocumentSubject = SettingsCreatePDF.DocumentSubject;
            }
            pdfCreator.DocumentOptimization = SettingsCreatePDF.DocumentOptimization;
            pdfCreator.KeepOriginalDpiColor = (SettingsCreatePDF.KeepOriginalDpiColor) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.ColorToGrayscale = (SettingsCreatePDF.ColorToGrayscale) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.DownsampleDpiColor = SettingsCreatePDF.DownsampleDpiColor;
            pdfCreator.ColorCompression = SettingsCreatePDF.ColorCompression;
            pdfCreator.ColorJpgQuality = SettingsCreatePDF.ColorJpgQuality;
            pdfCreator.KeepOriginalDpiGrayscale = (SettingsCreatePDF.KeepOriginalDpiGrayscale) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.GrayscaleToMonochrome = (SettingsCreatePDF.GrayscaleToMonochrome) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.DownsampleDpiGrayscale = SettingsCreatePDF.DownsampleDpiGrayscale;
            pdfCreator.GrayscaleCompression = SettingsCreatePDF.GrayscaleCompression;
            pdfCreator.GrayscaleJpgQuality = SettingsCreatePDF.GrayscaleJpgQuality;
            pdfCreator.KeepOriginalDpiMonochrome = (SettingsCreatePDF.KeepOriginalDpiMonochrome) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.DownsampleDpiMonochrome = SettingsCreatePDF.DownsampleDpiMonochrome;
            pdfCreator.MonochromeCompression = SettingsCreatePDF.MonochromeCompression;
            pdfCreator.SubsetFonts = (SettingsCreatePDF.SubsetFonts) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.EmbedAllFonts = (SettingsCreatePDF.EmbedAllFonts) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.NotEmbedFonts = (SettingsCreatePDF.NotEmbedFonts) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.OnEmbedFontsFails = SettingsCreatePDF.OnEmbedFontsFails;
            pdfCreator.EmbedBaseFonts = (SettingsCreatePDF.EmbedBaseFonts) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
            pdfCreator.DocumentDisplay = SettingsCreatePDF.DocumentDisplay;
            pdfCreator.DocumentLayout = SettingsCreatePDF.DocumentLayout;
            pdfCreator.DocumentZoom = SettingsCreatePDF.DocumentZoom;
            pdfCreator.OpenPageNumber = SettingsCreatePDF.OpenPageNumber;
            pdfCreator.CenterWindow = (SettingsCreatePDF.CenterWindowOnScreen) ? NativeVariantBoolean.True : NativeVariantBoolean.False;
        }

        /// <summary>
        /// Adds the pane to the tab page of that name, searching the dialog's controls recursively,
        /// and returns the pane so the caller can size and dock it. If no control has the name,
        /// indexing the empty result throws. If the control found is not a TabPage, the pane is
        /// returned without being added.
        /// </summary>
        private UserControl AddPaneToTabPage(AdvancedSettingsDialog dialog, string tabPageId, UserControl pane)
        {
            TabPage tabPage = dialog.Controls.Find(tabPageId, true)[0] as TabPage;
            if (null != tabPage)
            {
                tabPage.Controls.Add(pane);
            }
            return pane;
        }
    }
}
