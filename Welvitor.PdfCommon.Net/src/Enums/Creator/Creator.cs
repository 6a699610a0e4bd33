using System;
using System.Diagnostics.CodeAnalysis;

namespace Welvitor.PdfCommon.Net.Enums.Creator
{
    /// <summary>
    /// Specifies compression algorithm for specific color space.
    /// </summary>
    public enum CompressionAlgorithm
    {
        /// <summary>
        /// Without compression.
        /// </summary>
        None = 0,
        /// <summary>
        /// ASCII Hex compression. In practice not used.
        /// </summary>
        AsciiHex = 1,
        /// <summary>
        /// LZW compression. This algorithm gives better compression results but usually performs slower, than <c>Zip</c> compression method.
        /// </summary>
        Lzw = 2,
        /// <summary>
        /// Flate compression. In order to obtain better results, it's usually combined with a predictor.
        /// </summary>
        Zip = 3,
        /// <summary>
        /// ASCII 85 is applied to BMP, JPEG and CCITT images.
        /// </summary>
        Ascii85 = 4,
        /// <summary>
        /// RunLength encoded compression algorithm. It provides proper results in images with large blocks of same color.
        /// </summary>
        RunLength = 5,
        /// <summary>
        /// This compression algorithm is applied only to monochrome images.
        /// </summary>
        CcittFaxGroup3 = 6,
        /// <summary>
        /// This compression algorithm is applied only to monochrome images.
        /// </summary>
        CcittFaxGroup4 = 7,
        /// <summary>
        /// This compression algorithm is applied only to monochrome images.
        /// </summary>
        JBig2 = 8,
        /// <summary>
        /// This compression algorithm is applied only to 8 bit grayscale and true color images.
        /// </summary>
        Dct = 9,
        /// <summary>
        /// This compression algorithm is applied only to 8 bit grayscale and true color images.
        /// </summary>
        J2K = 10,
        /// <summary>
        /// The most appropriate compression method will be chosen: <c>RunLength</c> or <c>JPEG</c>. The threshold of the image size for choosing JPEG method for compression ensures a proper image rendering.
        /// </summary>
        Automatic = 11
    }

    /// <summary>
    /// Enumeration of creation results.
    /// </summary>
    public enum CreationResult
    {
        /// <summary>
        /// Creation succeeded.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Creation failed, a PDF file doesn't exist.
        /// </summary>
        Fail = 1,
        /// <summary>
        /// Creation failed. The results constructed by the OCR Engine will not be usable. Most possible the PDF was encrypted and required a password.
        /// </summary>
        BadData = 2,
        /// <summary>
        /// Creation failed, because of internal error.
        /// </summary>
        None = 3,
        /// <summary>
        /// An unknown error occurred during PDF creation.
        /// </summary>
        Error = 4,
        /// <summary>
        /// Creation of PDF was canceled.
        /// </summary>
        Canceled = 5,
        /// <summary>
        /// Creation is skipped because this operation takes too long time to execute.
        /// </summary>
        Timeout = 6,
        /// <summary>
        /// Creation of image is not compliant with PDF/A requirements. <b>OnPdfACreationError</b> parameter has been set to <c>Cancel</c>.
        /// </summary>
        PdfANotCompliant = 7,
        /// <summary>
        /// The source file was empty.
        /// </summary>
        NothingToPrint = 8
    }

    /// <summary>
    /// The DPI downsample to is:
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "Depended on native C++ code.")]
    public enum DpiDownsample
    {
        /// <summary>
        /// 72 dots per inch.
        /// </summary>
        DpiTo72 = 72,
        /// <summary>
        /// 96 dots per inch.
        /// </summary>
        DpiTo96 = 96,
        /// <summary>
        /// 120 dots per inch.
        /// </summary>
        DpiTo120 = 120,
        /// <summary>
        /// 150 dots per inch.
        /// </summary>
        DpiTo150 = 150,
        /// <summary>
        /// 300 dots per inch.
        /// </summary>
        DpiTo300 = 300,
        /// <summary>
        /// 360 dots per inch.
        /// </summary>
        DpiTo360 = 360,
        /// <summary>
        /// 600 dots per inch.
        /// </summary>
        DpiTo600 = 600,
        /// <summary>
        /// 1200 dots per inch.
        /// </summary>
        DpiTo1200 = 1200
    }

    /// <summary>
    /// Defines encryption level of the output document.
    /// </summary>
    public enum EncryptionLevel
    {
        /// <summary>
        /// The output document will not be encrypted and will not require a password for it to be opened.
        /// </summary>
        None = 0,
        /// <summary>
        /// Document wille be encrypted using 40-bit Rc4 encryption.
        /// </summary>
        LowRC4 = 1,
        /// <summary>
        /// Document will be encrypted using 128-bit Rc4 encryption.
        /// </summary>
        HighRC4 = 2,
        /// <summary>
        /// Document will be encrypted using 128-bit AES encryption.
        /// <seealso href="http://en.wikipedia.org/wiki/Advanced_Encryption_Standard"/>.
        /// </summary>
        HighAes = 3,
        /// <summary>
        /// Document will be encrypted using 256-bit AES encryption.
        /// <seealso href="http://en.wikipedia.org/wiki/Advanced_Encryption_Standard"/>.
        /// </summary>
        HighestAes = 4
    }

    /// <summary>
    /// File action type.
    /// </summary>
    public enum FileActionType
    {
        /// <summary>
        /// Prompts for append or overwrite.
        /// </summary>
        Prompt = 0,
        /// <summary>
        /// Append file at the end.
        /// </summary>
        Append_End = 1,
        /// <summary>
        /// Overwrite file.
        /// </summary>
        Overwrite = 2,
        /// <summary>
        /// Append file at the beginning.
        /// </summary>
        Append_Begin = 3
    }

    /// <summary>
    /// If the software fails to embed a font specified in a convert from a PDF Portable Document File to the PDF Portable Document File at specified conversion, the font will not be embedded and the engine will act according to function’s description in the table below.
    /// </summary>
    public enum FontEmbeddingFail
    {
        /// <summary>
        /// The engine will not embed the font, but the creation process will continue.
        /// </summary>
        Warning = 0,
        /// <summary>
        /// The engine will stop creation, and will return creation canceled error code.
        /// </summary>
        Cancel = 1
    }

    /// <summary>
    /// Defines compression level of color, grayscale images in the output document.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "Depended on native C++ code.")]
    public enum JpgQuality
    {
        /// <summary>
        /// JPEG images compression are enabled with high quality.
        /// </summary>
        High = 100,
        /// <summary>
        /// JPEG images compression are enabled with medium quality.
        /// </summary>
        Medium = 80,
        /// <summary>
        /// JPEG images compression are enabled with low quality.
        /// </summary>
        Low = 50,
        /// <summary>
        /// JPEG images compression are enabled with lowest quality.
        /// </summary>
        Lowest = 25,
        /// <summary>
        /// By default JPEG images compression are enabled with acceptable quality but pretty high compression ratio.
        /// </summary>
        Default = 80
    }

    /// <summary>
    /// Creation result enumeration for C++.
    /// </summary>
    internal enum NativeCreationResult
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Success.
        /// </summary>
        Success = 1,
        /// <summary>
        /// Failure.
        /// </summary>
        Error = 2,
        /// <summary>
        /// Canceled.
        /// </summary>
        Canceled = 3,
        /// <summary>
        /// Timeout.
        /// </summary>
        Timeout = 4,
        /// <summary>
        /// Non PDF-A marked file.
        /// </summary>
        PdfANotCompliant = 5,
        /// <summary>
        /// There is nothing to print.
        /// </summary>
        NothingToPrint = 6
    }

    /// <summary>
    /// Option set at the document open to specify how to display the output document
    /// </summary>
    public enum OpenPageMode
    {
        /// <summary>
        /// No open page mode have been specified.
        /// </summary>
        None = 0,
        /// <summary>
        /// The document of the output document is displayed.
        /// </summary>
        Outline = 1,
        /// <summary>
        /// Opens thumbnails of the pages from the output document.
        /// </summary>
        Thumbnail = 2,
        /// <summary>
        /// Displays the document in full screen mode.
        /// </summary>
        FullScreen = 3,
        /// <summary>
        /// Opens the optional content panel.
        /// </summary>
        OptionalContent = 4,
        /// <summary>
        /// Opens the optional attachment document panel.
        /// </summary>
        Attachments = 5
    }

    /// <summary>
    /// Specifies initial optimization of the PDF Portable Document file altered by the Scan this document phase by using the PDF2PDF tool while processing the first phase of the Batch Converter.
    /// </summary>
    public enum Optimization
    {
        /// <summary>
        /// The PDF Portable Document File will not be processed this way, optimization will be not started.
        /// </summary>
        None = 0,
        /// <summary>
        /// You are to optimize PDF for WEB. Font embedding is pre-set no subsetting; this is to optimize the PDF Portable Document File as much as possible. JPEG 80 compression will be applied to compress graphics to reduce their size, the border between monochrome and grayscale is 65. This optimization setting does not have any Scan this document phase setting on account of the tool pdf2pdf being launched.
        /// </summary>
        Web = 1,
        /// <summary>
        /// PDF Portable Document File draft.
        /// This optimization creates a PDF Portable Document File draft that contains only raw data (RAW) – it cannot be used when you need to reliably recover and read data. The advantages of this optimization method are that it will enable faster creation of PDF Portable Document files, a slightly smaller size of PDF Portable Documents as well as an increasing amount of RAM and CPU resources (since embedding functions are disabled). However, it can be difficult to analyze the burden on the RAM and CPU, as the amount of these resources is very likely to depend on the page content of the processed PDF Portable Document File. 
        /// This optimization setting does not have any Scan this document phase setting on account of the pdf2pdf tool being launched.
        /// </summary>
        Draft = 2,
        /// <summary>
        /// PDF Portable Document File designed for professional printing purposes. Applying this option will allow to control the scope of font embedding and change the colors to grayscale or monochrome.
        /// </summary>
        Professional = 3,
        /// <summary>
        /// A customized PDF Portable Document file optimization by Scan the PDF document tool.
        /// </summary>
        Custom = 4
    }

    /// <summary>
    /// Specifies such proportional numerical values of system folder path such as:
    /// </summary>
    public enum PDFTargetFolderType
    {
        /// <summary>
        /// System Folder – is a folder identified by identifier enumerated in the table; for example, By using the value 1, the TempFolder will be identified as target folder.
        /// </summary>
        SystemFolder = 0,
        /// <summary>
        /// Specific folder – is a folder identified by absolute path. In this case parameter value should be a string containing that path to a specified folder; for example: Windows:  C:\\Temp\PDFCreator Linux: /home/tmp/PDFCreator.
        /// </summary>
        SpecificFolder = 1,
        /// <summary>
        /// Recent folder – is a folder identified by absolute path of the latest processed file. In this case no other parameters are needed.
        /// </summary>
        RecentFolder = 2,
        /// <summary>
        /// Original file folder is a folder identified by absolute path of the processing file, if it is available. If not that it will use the path of working directory.
        /// </summary>
        OriginalFileFolder = 3
    }

    /// <summary>
    /// Option set at the document open to specify how the document is to be displayed.
    /// </summary>
    public enum PageLayout
    {
        /// <summary>
        /// This option is particularly used when omitted, meaning the software will render the document as a single page.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Every page opens just one page by a time and does not print or display after it. The next page doesn’t move up. Instead, it drops front and centre (one page at the time). Loading a document and then using either the back or forward buttons on the browser will show the last page you saw, rather than the first page, as each new page viewed is discrete (and not just an extension of the infinite scroll).
        /// </summary>
        SinglePage = 1,
        /// <summary>
        /// Display the pages in one column.
        /// </summary>
        OneColumn = 2,
        /// <summary>
        /// Displays the odd numbered pages of multiple pages as a continuous scroll document, with odd pages on the left of the equivalent even page.
        /// </summary>
        TwoColumnLeft = 3,
        /// <summary>
        /// Displays the odd pages on the right of the equivalent even page.
        /// </summary>
        TwoColumnRight = 4,
        /// <summary>
        /// Displays the pages of a document two at a time, with odd pages on the left.
        /// </summary>
        TwoPageLeft = 5,
        /// <summary>
        /// Displays the pages two at a time with odd pages on the right.
        /// </summary>
        TwoPageRight = 6
    }

    /// <summary>
    /// Determines the appearance of pages in the PDF Portable Document file in printing, vertical orientation: creates PDF Portable Document files with vertically orientated pages; horizontal orientation: creates PDF Portable Document files with pages horizontally orientated; turns vertical pages horizontal. The vertical orientation of the page width will be the same as page height, so it will be the same as the horizontal Flags.
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// If the height of the source file is larger than the width, portrait orientation is used. Otherwise landscape orientation is used.
        /// </summary>
        Smart = 0,
        /// <summary>
        /// Portrait orientation is used.
        /// </summary>
        Portrait = 1,
        /// <summary>
        /// Landscape orientation is used.
        /// </summary>
        Landscape = 2
    }

    /// <summary>
    /// Option set at the document open to specify the zoom percentage of pages in the output document that will appear in a PDF Reader.
    /// </summary>
    public enum PageZoom { 
        /// <summary>
        /// ActualSize is selected unless a zoom level is explicitly specified in the options in PDF Producer.
        /// </summary>
        Default,
        /// <summary>
        /// Zooms the document to 100%.
        /// </summary>
        ActualSize,
        /// <summary>
        /// Zooms to fit the entire width and height of the document in the available space.
        /// </summary>
        FitPage,
        /// <summary>
        /// Zooms to fit the width of the document in the available space.
        /// </summary>
        FitWidth,
        /// <summary>
        /// Zooms to fit the height of the document in the available space.
        /// </summary>
        FitHeight,
        /// <summary>
        /// Zooms to 25%.
        /// </summary>
        Zoom25,
        /// <summary>
        /// Zooms to 50%.
        /// </summary>
        Zoom50,
        /// <summary>
        /// Zooms to 75%.
        /// </summary>
        Zoom75,
        /// <summary>
        /// Zooms to 100%.
        /// </summary>
        Zoom100,
        /// <summary>
        /// Zooms to 125%.
        /// </summary>
        Zoom125,
        /// <summary>
        /// Zooms to 150%.
        /// </summary>
        Zoom150,
        /// <summary>
        /// Zooms to 200%.
        /// </summary>
        Zoom200,
        /// <summary>
        /// Zooms to 400%.
        /// </summary>
        Zoom400,
        /// <summary>
        /// Zooms to 800%.
        /// </summary>
        Zoom800,
        /// <summary>
        /// Zooms to 1600%.
        /// </summary>
        Zoom1600,
        /// <summary>
        /// Zooms to 2400%.
        /// </summary>
        Zoom2400,
        /// <summary>
        /// Zooms to 3200%.
        /// </summary>
        Zoom3200,
        /// <summary>
        /// Zooms to 6400%.
        /// </summary>
        Zoom6400
    }

    /// <summary>
    /// Option to be in effect of PdfA generation error has occurred.
    /// </summary>
    public enum PdfACreationAction
    {
        /// <summary>
        /// Cancels the creation of the PDF if a PDF/A compliance issue has been found.
        /// </summary>
        Cancel,
        /// <summary>
        /// Generates a non-compliant file in case if PDF/A compliance issues have been found and writes warning in logs.
        /// </summary>
        Continue
    }

    /// <summary>
    /// Enumeration of the most known and common restrictions of the output document that can be set.
    /// </summary>
    [Flags]
    public enum Restrictions : uint
    {
        /// <summary>
        /// Prohibit document editing, changes and modifying. Document may be printed. Copying and pasting of contents and annotations are prohibited.
        /// </summary>
        AllProhibited = 0xFFFFF0C0,
        /// <summary>
        /// Prohibit document editing and changes. Document may be printed. Copying and pasting of contents and annotations are allowed.
        /// </summary>
        Printing = AllProhibited + 0x0804,
        /// <summary>
        /// Prohibit document resolution printing.
        /// </summary>
        RepresentationPrinting = AllProhibited + 0x04,
        /// <summary>
        /// Prohibit document editing and changes. Document cannot be printed. Copying and pasting of contents and annotations are prohibited.
        /// </summary>
        ContentModifying = AllProhibited + 0x08,
        /// <summary>
        /// Prohibit document editing, changes of contents and annotations, form field filling. Document may be printed. Copying and pasting of contents are allowed. Annotations, bookmarks and form fields filling are allowed.
        /// </summary>
        ContentCopying = AllProhibited + 0x10,
        /// <summary>
        /// Prohibit document editing, changes of contents and annotations, form field filling. Document may be printed. Copying and pasting of contents are allowed. Annotations, bookmarks and form fields filling are allowed. Document will be encrypted with enhanced security.
        /// </summary>
        ContentCopyingRevision3 = AllProhibited + 0x200,
        /// <summary>
        /// Prohibit document editing and changes, adding, removing and editing form fields, filling form field, bookmarks and contents of the document. Document may be printed. Copying and pasting of contents and annotations are prohibited. Annotations are adding, removing and editing are allowed.
        /// </summary>
        AnnotationAdding = AllProhibited + 0x20,
        /// <summary>
        /// Prohibit document editing and changes, adding, removing and editing form fields, filling form field, bookmarks and contents of the document. Document may be printed. Copying and pasting of contents and annotations are prohibited. Annotations are adding, removing and editing are allowed.
        /// </summary>
        /// <remarks>This has been deprecated</remarks>
        AnnotationModifying = AllProhibited + 0x20,
        /// <summary>
        /// Prohibit document editing and changes, adding, removing and editing form fields, filling form field, bookmarks and contents of the document. Document may be printed. Copying and pasting of contents and annotations are prohibited. Annotations are adding, removing and editing are allowed.
        /// </summary>
        /// <remarks>This has been deprecated</remarks>
        FormFieldsFilling = AllProhibited + 0x20,
        /// <summary>
        /// Prohibit document editing and changes, modifying annotations, bookmarks and contents of the document. Document may be printed. Copying and pasting of contents and annotations are allowed. Form fields filling and creating are allowed.
        /// </summary>
        FormFieldsAdding = AllProhibited + 0x28,
        /// <summary>
        /// Prohibit document editing and changes, modifying annotations, bookmarks and contents of the document. Document may be printed. Copying and pasting of contents and annotations are allowed. Form fields filling and creating are allowed.
        /// </summary>
        /// <remarks>This has been deprecated</remarks>
        FormFieldsModifying = AllProhibited + 0x28,
        /// <summary>
        /// Prohibit document editing and changes, modifying annotations, bookmarks and contents of the document. Document may be printed. Copying and pasting of contents and annotations are allowed. Form fields filling and creating are allowed. Document will be encrypted with enhanced security.
        /// </summary>
        FormFieldsFillingRevision3 = AllProhibited + 0x100,
        /// <summary>
        /// Prohibit document editing and changes, pages creating, removing pages, adding bookmarks and thumbnails. Document will be encrypted with enhanced security. Document may be printed. Copying and pasting of contents and annotations are allowed. Modifying annotations, adding annotations, bookmarks, thumbnails may be filling form fields are allowed.
        /// </summary>
        Assembly = AllProhibited + 0x400,
        /// <summary>
        /// Prohibit document editing and changes, pages creating, removing pages, adding bookmarks and thumbnails. Document will be encrypted with enhanced security. Document may be printed. Copying and pasting of contents and annotations are allowed. Modifying annotations, adding annotations, bookmarks, thumbnails may be filling form fields are allowed.
        /// </summary>
        PageModifying = AllProhibited + 0x400,
        /// <summary>
        /// Prohibit document editing and changes, pages creating, removing pages, adding bookmarks and thumbnails. Document will be encrypted with enhanced security. Document may be printed. Copying and pasting of contents and annotations are allowed. Modifying annotations, adding annotations, bookmarks, thumbnails may be filling form fields are allowed.
        /// </summary>
        PageAdding = AllProhibited + 0x400,
        /// <summary>
        /// Prohibit document editing and changes, pages creating, removing pages, adding bookmarks and thumbnails. Document will be encrypted with enhanced security. Document may be printed. Copying and pasting of contents and annotations are allowed. Modifying annotations, adding annotations, bookmarks, thumbnails may be filling form fields are allowed.
        /// </summary>
        PageRemoving = AllProhibited + 0x400,
        /// <summary>
        /// Prohibit document editing and changes, pages creating, removing pages, adding bookmarks and thumbnails. Document will be encrypted with enhanced security. Document may be printed. Copying and pasting of contents and annotations are allowed. Modifying annotations, adding annotations, bookmarks, thumbnails may be filling form fields are allowed.
        /// </summary>
        BookmarksAdding = AllProhibited + 0x400,
        /// <summary>
        /// Prohibit document editing and changes, pages creating, removing pages, adding bookmarks and thumbnails. Document will be encrypted with enhanced security. Document may be printed. Copying and pasting of contents and annotations are allowed. Modifying annotations, adding annotations, bookmarks, thumbnails may be filling form fields are allowed.
        /// </summary>
        ThumbnailAdding = AllProhibited + 0x400,
        /// <summary>
        /// Use this constant if you are going to restrict password in order to use them with passwords. By setting password to user password you can control which operations may be performed by user after opening the documents. Thus, you can specify numerous variations of restrictions.
        /// </summary>
        OwnerPermissions = AllProhibited + 0x0F3C,
        /// <summary>
        /// Same as RepresentationPrinting constant. Used only in the version lower than 3.
        /// </summary>
        PrintingLowResolution = AllProhibited + 0x04, // for revision 2
        /// <summary>
        /// Same as Printing constant. Used only in the version lower than 3.
        /// </summary>
        PrintingHighResolution = AllProhibited + 0x0804,
        /// <summary>
        /// Same as PageRemoving constant. Used only in the version lower than 3.
        /// </summary>
        CreateInsertDelete = AllProhibited + 0x0400, // for revision 2
        /// <summary>
        /// Same as FormFieldsFillingRevision3 constant. Used only in the version lower than 3.
        /// </summary>
        FillingFormSigning = AllProhibited + 0x0100,
        /// <summary>
        /// Used only in the version lower than 3.
        /// </summary>
        CommentingFillingFormSigning = AllProhibited + 0x120, // for revision 2
        ExceptExtractPages = AllProhibited + 0x128, // for revision 2
        AllowContentExtractAndCopy = AllProhibited + 0x210,
        EnableVisuallyImpaired = AllProhibited + 0x200,
        AllowAllPermissions = AllProhibited + 0x0B3C
    }

    /// <summary>
    /// Specifies the target format for the output document which will be generated by the PDFCreator while forming a new file from a corresponding printed document.
    /// </summary>
    public enum SaveAsType
    {
        /// <summary>
        /// Compress optical character recognition result into PDF format.
        /// </summary>
        Pdf = 0,
        /// <summary>
        /// Compress optical character recognition result into PDF/A format.
        /// </summary>
        PdfA = 1
    }
}
