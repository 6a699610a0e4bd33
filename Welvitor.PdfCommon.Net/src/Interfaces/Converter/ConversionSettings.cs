/*
 * Holds the option values for a PDF-to-document conversion and pushes them to a conversion engine.
 * Derived classes supply Identification, which every validating setter passes to Validator, and
 * SetOption, which ProvideOptionToEngine forwards to. ProvideOptionsToEngine walks the stored
 * fields and sends each one under its own option key. In this class, stored values reach the
 * engine only through ProvideOptionsToEngine, so a property set after that call does not reach the
 * engine until it runs again. ProgressEventArgs and WarningEventArgs carry progress and warning
 * data to event handlers, each with a StopProgress flag the handler can set.
 */
using System.IO;
using Welvitor.PdfCommon.Net.Api;
using Welvitor.PdfCommon.Net.Constants;
using Welvitor.PdfCommon.Net.Converter;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Enums.Converter;

namespace Welvitor.PdfCommon.Net.Interfaces.Converter
{
    public abstract class ConversionSettings
        : IConversionSettings, IConverter
    {
        private string _cmapDataDir;
        private bool _detectTables = true;
        private TargetFormat _documentFormat;
        private DocumentLayout _documentLayout;
        private string _documentPassword;
        /// <summary>
        /// Zero until set; the setter accepts only values checked against a minimum of 1, but an
        /// untouched field is still passed to SetOption as zero.
        /// </summary>
        private uint _endPage;
        private HeaderAndFooter _headerAndFooterRecovery;
        private ImagesProcessing _imagesRecovery = ImagesProcessing.AnchoringAuto;
        private bool _keepCharacterSpacing = true;
        private LaunchViewer _launchViewer;
        /// <summary>
        /// Default OCR language code, sent under LanguageOcr exactly as stored.
        /// </summary>
        private int _ocrLanguage = 9;
        private bool _pageAutorotation = true;
        private PageRange _pageRange;
        private ProgressAppearance _progressAppearance = ProgressAppearance.CloseOnExit;
        private PromptForPassword _promptForPassword;
        private UseOcrForNseOption _recoverNse = UseOcrForNseOption.Automatic;
        private RemoveSpoolFile _removeSpoolFile = RemoveSpoolFile.Yes;
        private ReplaceAction _replaceAction = ReplaceAction.Overwrite;
        private uint _startPage;
        /// <summary>
        /// Defaults to the SameAsSource option value rather than a real path, so unless it is
        /// changed, that value is what OutputPath receives.
        /// </summary>
        private string _targetPath = Welvitor.PdfCommon.Net.Constants.Converter.Options.SameAsSource.Value;
        private UseTextRecovery _useTextRecovery = UseTextRecovery.Yes;

        /// <summary>
        /// Supplied by each derived class and passed to every Validator call in the setters, so it
        /// must already return a usable value before any validating setter runs.
        /// </summary>
        public abstract ModuleIdentification Identification { get; }

        public string CMapDataDir
        {
            get { return _cmapDataDir; }
            set { _cmapDataDir = value; }
        }

        public bool DetectTables
        {
            get { return _detectTables; }
            set { _detectTables = value; }
        }

        public TargetFormat DocumentFormat
        {
            get { return _documentFormat; }
            // Each enum setter passes the value and the module identity to
            // Validator.CheckEnumValue and stores what it returns, not the raw argument.
            set { _documentFormat = Validator.CheckEnumValue(value, Identification); }
        }

        public DocumentLayout DocumentLayout
        {
            get { return _documentLayout; }
            set { _documentLayout = Validator.CheckEnumValue(value, Identification); }
        }

        public string DocumentPassword
        {
            get { return _documentPassword; }
            set { _documentPassword = value; }
        }

        public uint EndPage
        {
            get { return _endPage; }
            // Only the lower bound of 1 is checked; StartPage and EndPage are validated
            // independently of each other.
            set { _endPage = Validator.CheckGreaterOrEquals(value, 1u, Identification); }
        }

        public HeaderAndFooter HeaderAndFooterRecovery
        {
            get { return _headerAndFooterRecovery; }
            set { _headerAndFooterRecovery = Validator.CheckEnumValue(value, Identification); }
        }

        public ImagesProcessing ImagesRecovery
        {
            get { return _imagesRecovery; }
            set { _imagesRecovery = Validator.CheckEnumValue(value, Identification); }
        }

        public bool KeepCharacterSpacing
        {
            get { return _keepCharacterSpacing; }
            set { _keepCharacterSpacing = value; }
        }

        public LaunchViewer LaunchViewer
        {
            get { return _launchViewer; }
            set { _launchViewer = Validator.CheckEnumValue(value, Identification); }
        }

        public int OcrLanguage
        {
            get { return _ocrLanguage; }
            // Not validated: any int is stored and later sent under LanguageOcr.
            set { _ocrLanguage = value; }
        }

        public bool PageAutorotation
        {
            get { return _pageAutorotation; }
            set { _pageAutorotation = value; }
        }

        public PageRange PageRange
        {
            get { return _pageRange; }
            // Checked like the other enum properties, but sent to the engine under the
            // PromptForPages key.
            set { _pageRange = Validator.CheckEnumValue(value, Identification); }
        }

        public ProgressAppearance ProgressAppearance
        {
            get { return _progressAppearance; }
            set { _progressAppearance = Validator.CheckEnumValue(value, Identification); }
        }

        public PromptForPassword PromptForPassword
        {
            get { return _promptForPassword; }
            set { _promptForPassword = Validator.CheckEnumValue(value, Identification); }
        }

        public UseOcrForNseOption RecoverNse
        {
            get { return _recoverNse; }
            set { _recoverNse = Validator.CheckEnumValue(value, Identification); }
        }

        public RemoveSpoolFile RemoveSpoolFile
        {
            get { return _removeSpoolFile; }
            set { _removeSpoolFile = Validator.CheckEnumValue(value, Identification); }
        }

        public ReplaceAction ReplaceAction
        {
            get { return _replaceAction; }
            set { _replaceAction = Validator.CheckEnumValue(value, Identification); }
        }

        public uint StartPage
        {
            get { return _startPage; }
            set { _startPage = Validator.CheckGreaterOrEquals(value, 1u, Identification); }
        }

        public string TargetPath
        {
            get { return _targetPath; }
            // Not validated; null or empty values are stored and passed to SetOption under
            // OutputPath as they are.
            set { _targetPath = value; }
        }

        public UseTextRecovery UseTextRecovery
        {
            get { return _useTextRecovery; }
            set { _useTextRecovery = Validator.CheckEnumValue(value, Identification); }
        }

        /// <summary>
        /// Forwards a single key/value pair to the derived SetOption; ProvideOptionsToEngine uses
        /// it for every option it sends.
        /// </summary>
        public void ProvideOptionToEngine(NativeConstant<string> name, object value)
        {
            SetOption(name, value);
        }

        /// <summary>
        /// Virtual, so a derived converter can send further options. Apart from the CMap directory,
        /// every field is sent unconditionally, in the order below, boxed as object.
        /// </summary>
        public virtual void ProvideOptionsToEngine()
        {
            // Sent only when the path is non-empty and the directory exists on disk; otherwise no
            // CMap key is sent at all, so a path to a deleted folder is skipped without notice.
            if (!string.IsNullOrEmpty(_cmapDataDir) && Directory.Exists(_cmapDataDir))
            {
                ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.CMapDirKey, _cmapDataDir);
            }
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.PromptForPages, _pageRange);
            // Start and end pages go out as unsigned values, and they are zero if never set.
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.StartPage, _startPage);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.EndPage, _endPage);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.PromptForPassword,
                                  _promptForPassword);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.Password, _documentPassword);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.DocumentLayout, _documentLayout);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.CharacterSpacing,
                                  _keepCharacterSpacing);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.PageAutorotation, _pageAutorotation);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.OutputFormat, _documentFormat);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.OutputPath, _targetPath);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.ReplaceAction, _replaceAction);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.ProgressAppearance,
                                  _progressAppearance);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.LaunchViewer, _launchViewer);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.ImagesAnchoring, _imagesRecovery);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.DetectTables, _detectTables);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.HeadersAndFooters,
                                  _headerAndFooterRecovery);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.UseOcrForNse, _recoverNse);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.LanguageOcr, _ocrLanguage);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.UseTextRecovery, _useTextRecovery);
            ProvideOptionToEngine(Welvitor.PdfCommon.Net.Constants.Converter.Options.RemoveSpoolFile, _removeSpoolFile);
        }

        /// <summary>
        /// Overloads for one file or a batch. Status codes come back through out parameters; the
        /// array forms return an array of statuses.
        /// </summary>
        public abstract EngineState Convert(string sourceFile, out uint fileStatus);

        public abstract EngineState Convert(string sourceFile, string destinationFile, out uint fileStatus);

        public abstract EngineState Convert(string[] sourceFiles, out uint[] filesStatus);

        public abstract EngineState Convert(string[] sourceFiles, string[] destinationFiles, out uint[] filesStatus);

        /// <summary>
        /// Abstract; nothing in this class resets the stored fields, so the next
        /// ProvideOptionsToEngine sends them again.
        /// </summary>
        public abstract EngineState ResetOptions();

        public abstract EngineState SetOption(NativeConstant<string> name, object value);
    }

    /// <summary>
    /// Event data for conversion progress. Values are fixed at construction and read-only, except
    /// StopProgress, which a handler can set.
    /// </summary>
    public class ProgressEventArgs : System.EventArgs
    {
        private readonly int _progress;
        private readonly int _progressMax;
        private readonly int _statusCode;
        private readonly string _statusText;

        /// <summary>
        /// The first argument is stored as Progress without rescaling; ProgressMax is kept
        /// separately.
        /// </summary>
        public ProgressEventArgs(int progressPercent, int progressMax, int statusCode, string statusText)
        {
            _progress = progressPercent;
            _progressMax = progressMax;
            _statusCode = statusCode;
            _statusText = statusText;
        }

        public int Progress
        {
            get { return _progress; }
        }

        public int ProgressMax
        {
            get { return _progressMax; }
        }

        public int StatusCode
        {
            get { return _statusCode; }
        }

        public string StatusText
        {
            get { return _statusText; }
        }

        /// <summary>
        /// False by default; the only member a handler can change.
        /// </summary>
        public bool StopProgress { get; set; }
    }

    /// <summary>
    /// Warning event data with a fixed message and a StopProgress flag, false by default, that a
    /// handler can set.
    /// </summary>
    public class WarningEventArgs : System.EventArgs
    {
        private readonly string _message;

        public WarningEventArgs(string message)
        {
            _message = message;
        }

        public string Message
        {
            get { return _message; }
        }

        public bool StopProgress { get; set; }
    }
}
