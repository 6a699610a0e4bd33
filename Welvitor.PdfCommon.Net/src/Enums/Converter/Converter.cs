using System.Diagnostics.CodeAnalysis;

namespace Welvitor.PdfCommon.Net.Enums.Converter
{
    /// <summary>
    /// Represents different results for the conversion.
    /// </summary>
    public enum PdfConversionResult : int
    {
        /// <summary>
        /// No error occurs.
        /// </summary>
        Succeed = 0,

        /// <summary>
        /// The operation was canceled.
        /// </summary>
        Canceled = 1,

        /// <summary>
        /// The results constructed by the OCR Engine are not be usable.
        /// </summary>
        BadData = 2,

        /// <summary>
        /// Some I/O error occurs during reading/writing file.
        /// </summary>
        IOError = 3,

        /// <summary>
        /// The file is locked or you have not enough permissions to read/write file.
        /// </summary>
        IOFileLocked = 4,

        /// <summary>
        /// The source file has copy protection, so conversion is not possible.
        /// </summary>
        FileHasCopyProtection = 5,

        /// <summary>
        /// An unexpected internal error occurs.
        /// </summary>
        InternalError = 6,

        /// <summary>
        /// The pages range is invalid.
        /// </summary>
        InvalidPagesRange = 7,

        /// <summary>
        /// The source bit depth is lower than 24 bits per pixel.
        /// </summary>
        NoBppConversion = 8,

        /// <summary>
        /// The source file is monochrome.
        /// </summary>
        NoGrayscale = 9,

        /// <summary>
        /// The PSD file has unsupported color mode.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Psd", Justification = "Psd a Photoshop file format.")]
        PsdUnsupportedMode = 10,

        /// <summary>
        /// The processed document or documents doesn't contain a tables to extract.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "NoTables", Justification = "It is a normal case.")]
        NoTablesToExtract = 11,

        /// <summary>
        ///  The processed document or documents doesn't contain an images to extract.
        /// </summary>
        NoImagesToExtract = 12,

        /// <summary>
        /// PDF has unsupported encryption handler.
        /// </summary>
        UnsupportedEncryptionHandler = 13,

        /// <summary>
        /// Use of a command line option need a certificate which is missing.
        /// </summary>
        MissingCertificate = 14,

        /// <summary>
        ///  The OCR Engine was terminated because it takes too much time, or because of an expired license.
        /// </summary>
        OcrCanceled = 15,

        /// <summary>
        /// Filesize of output document is too big. Only affects PDFWriter lite.
        /// </summary>
        FileSizeTooLarge = 16,
    }

    /// <summary>
    /// Specifies the progress dialog window appearance. Complements the PDF2Word.exe files by default.
    /// </summary>
    public enum ProgressAppearance
    {
        /// <summary>
        /// Shows a progress window.
        /// </summary>
        Show = 0,

        /// <summary>
        /// Shows a progress window and close it when the conversion ends.
        /// </summary>
        CloseOnExit = 1,

        /// <summary>
        /// Hides a progress window.
        /// </summary>
        Hide = 2,

        /// <summary>
        /// Set by default.
        /// </summary>
        CloseOnExitForCmdLine = 3
    }

    /// <summary>
    /// Specifies what to do when a source document is encrypted.
    /// </summary>
    public enum PromptForPassword
    {
        /// <summary>
        /// The conversion process is interrupted. Will not be used when reading the actual file is needed(on Estimation phase or Conversion). The skip option is useful on Scan phase when some files are not encrypted, and other are.
        /// </summary>
        Skip = 0,
        /// <summary>
        /// You are prompted to enter a password.
        /// </summary>
        Prompt = 1,
        /// <summary>
        /// Thе password must be specified when setting this parameter to 2.
        /// </summary>
        Specified = 2
    }

    /// <summary>
    /// Some files cannot be booked after the conversion when the spool file has the file extension as some of the assigned user extension.
    /// Temporary files remain on the hard disk, although the conversion was successful.
    /// </summary>
    public enum RemoveSpoolFile
    {
        /// <summary>
        /// No temporary PS-File will be created.
        /// </summary>
        No = 0,
        /// <summary>
        /// A temporary PS-File will be created.
        /// </summary>
        Yes = 1
    }

    /// <summary>
    /// Specifies how and if an existing destination file will be replaced.
    /// </summary>
    public enum ReplaceAction
    {
        /// <summary>
        /// You are prompted to confirm if an existing file should be replaced.
        /// </summary>
        Prompt = 0,
        /// <summary>
        /// An existing file is always replaced.
        /// </summary>
        Overwrite = 1,
        /// <summary>
        /// An existing file will not be replaced and the input file will not be processed.
        /// </summary>
        Skip = 2
    }

    /// <summary>
    /// Set the file format for the output.
    /// </summary>
    public enum TargetFormat
    {
        /// <summary>
        /// The RTF-File format is recognized by all optical character recognition programs as well as software for data recovery and tables.
        /// </summary>
        Rtf = 0,
        /// <summary>
        /// The DOC-File format is recognized by all optical character recognition programs as well as software for data recovery and tables.
        /// </summary>
        Doc = 1,
        /// <summary>
        /// The TXT text format is recognized by all optical character recognition programs as well as software for data recovery.
        /// </summary>
        Txt = 2,
        /// <summary>
        /// Microsoft Open XML ECMA376 wordprocessingML format document.
        /// <seealso href="http://www.ecma-international.org/publications/standards/Ecma-376.htm"/>
        /// </summary>
        WordML = 3,
        /// <summary>
        /// Microsoft Open XML ECMA376 SpreadsheetML format document.
        /// </summary>
        ExcelML = 4,
        /// <summary>
        /// PDF-File format.
        /// </summary>
        Pdf = 5
    }

    /// <summary>
    /// Specifies how the OCR engine will be used if an Image based digital document (such as PDF or TIFF) would otherwise not be processed.
    /// </summary>
    public enum UseOcrForNseOption
    {
        /// <summary>
        /// No OCR will be used.
        /// </summary>
        Never = 0,
        /// <summary>
        /// The OCR is always in use for an Image based digital document of supported type.
        /// </summary>
        Always = 1,
        /// <summary>
        /// If there is a text in the document, it will be extracted, else if there is an image, it will try to perform OCR.
        /// </summary>
        Automatic = 2
    }

    /// <summary>
    /// This option allows you to specify whether the text recovery will take part in the PDF to WORD conversion process. In addition, the setting allows you to choose the option, which is to skip all and forced text recover.
    /// </summary>
    public enum UseTextRecovery
    {
        /// <summary>
        /// Uses only the image based conversion, you don't extract text from document.
        /// </summary>
        No = 0,
        /// <summary>
        /// Applies both text recovery and the part of the conversion providing the fullest output.
        /// </summary>
        Yes = 1
    }
}
