/*
 * The PDF creation settings shared by all hosts: creation switches, target folder, document summary, data source and
 * grouping, image compression and resolution, fonts and the initial view. The defaults below are what a new user
 * gets (and what a missing key in the INI file keeps). CustomPageForms is no setting: it collects the paper forms of
 * one run and is neither saved nor loaded.
 */
using System.Collections.Generic;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.PdfCommon.Net.Enums.Creator;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// PDF creation settings.
    /// </summary>
    public class SettingsCreatePDF : SettingsBase
    {
        #region Constructor
        /// <summary>
        /// Default settings kept in that storage.
        /// </summary>
        public SettingsCreatePDF(ISettingsStorage storage)
            : base(storage)
        {
            ConvertLinks = true;
            PromptForFilename = true;
            OpenPDFFileAfterCreation = true;
            ConvertDocumentSummary = true;
            TargetFolderType = PDFTargetFolderType.SystemFolder;
            TargetSpecificFolder = string.Empty;
            TargetRecentFolder = string.Empty;
            PDFDataSource = PDFDataSource.ActiveDocument;
            GroupingPDF = GroupingPDF.None;
            DocumentOptimization = Optimization.None;
            KeepOriginalDpiColor = true;
            KeepOriginalDpiGrayscale = true;
            KeepOriginalDpiMonochrome = true;
            DownsampleDpiColor = DpiDownsample.DpiTo300;
            DownsampleDpiGrayscale = DpiDownsample.DpiTo300;
            DownsampleDpiMonochrome = DpiDownsample.DpiTo300;
            ColorCompression = CompressionAlgorithm.Automatic;
            GrayscaleCompression = CompressionAlgorithm.Automatic;
            MonochromeCompression = CompressionAlgorithm.Automatic;
            ColorJpgQuality = JpgQuality.Medium;
            GrayscaleJpgQuality = JpgQuality.Medium;
            SubsetFonts = true;
            EmbedAllFonts = true;
            OnEmbedFontsFails = FontEmbeddingFail.Warning;
            DocumentDisplay = OpenPageMode.None;
            DocumentLayout = PageLayout.Default;
            DocumentZoom = PageZoom.Default;
            OpenPageNumber = 1;
            CustomPageForms = new List<CustomPageForm>();
        }
        #endregion

        #region Creation
        /// <summary>Converts hyperlinks of the document into PDF links.</summary>
        public bool ConvertLinks { get; set; }
        /// <summary>Creates a secured (encrypted) PDF with the security settings.</summary>
        public bool CreationSecure { get; set; }
        /// <summary>Asks for the PDF file name (Save-As dialog); otherwise the target folder type decides.</summary>
        public bool PromptForFilename { get; set; }
        /// <summary>Opens the PDF after creation.</summary>
        public bool OpenPDFFileAfterCreation { get; set; }
        /// <summary>Copies author, title and subject into the PDF's document information.</summary>
        public bool ConvertDocumentSummary { get; set; }
        /// <summary>Creates PDF/A.</summary>
        public bool CreationPDFA { get; set; }
        /// <summary>Creates a tagged PDF.</summary>
        public bool CreationTaggedPDF { get; set; }
        #endregion

        #region Target
        /// <summary>Where the PDF goes when no file name is asked for, and where dialogs start.</summary>
        public PDFTargetFolderType TargetFolderType { get; set; }
        /// <summary>Folder for <see cref="PDFTargetFolderType.SpecificFolder"/>.</summary>
        public string TargetSpecificFolder { get; set; }
        /// <summary>Last folder chosen in a dialog, for <see cref="PDFTargetFolderType.RecentFolder"/>.</summary>
        public string TargetRecentFolder { get; set; }
        #endregion

        #region Document
        /// <summary>Author of the PDF (null = the document's own).</summary>
        public string DocumentAuthor { get; set; }
        /// <summary>Title of the PDF (null = the document's own).</summary>
        public string DocumentTitle { get; set; }
        /// <summary>Subject of the PDF (null = the document's own).</summary>
        public string DocumentSubject { get; set; }
        /// <summary>What the next creation converts.</summary>
        public PDFDataSource PDFDataSource { get; set; }
        /// <summary>How several items are put into PDF files.</summary>
        public GroupingPDF GroupingPDF { get; set; }
        /// <summary>Custom paper forms of the current run (not saved).</summary>
        public List<CustomPageForm> CustomPageForms { get; private set; }
        #endregion

        #region Optimization and images
        /// <summary>Optimization of the PDF.</summary>
        public Optimization DocumentOptimization { get; set; }
        /// <summary>Converts color images to grayscale.</summary>
        public bool ColorToGrayscale { get; set; }
        /// <summary>Keeps the resolution of color images.</summary>
        public bool KeepOriginalDpiColor { get; set; }
        /// <summary>Resolution of downsampled color images.</summary>
        public DpiDownsample DownsampleDpiColor { get; set; }
        /// <summary>Compression of color images.</summary>
        public CompressionAlgorithm ColorCompression { get; set; }
        /// <summary>JPEG quality of color images.</summary>
        public JpgQuality ColorJpgQuality { get; set; }
        /// <summary>Converts grayscale images to monochrome.</summary>
        public bool GrayscaleToMonochrome { get; set; }
        /// <summary>Keeps the resolution of grayscale images.</summary>
        public bool KeepOriginalDpiGrayscale { get; set; }
        /// <summary>Resolution of downsampled grayscale images.</summary>
        public DpiDownsample DownsampleDpiGrayscale { get; set; }
        /// <summary>Compression of grayscale images.</summary>
        public CompressionAlgorithm GrayscaleCompression { get; set; }
        /// <summary>JPEG quality of grayscale images.</summary>
        public JpgQuality GrayscaleJpgQuality { get; set; }
        /// <summary>Keeps the resolution of monochrome images.</summary>
        public bool KeepOriginalDpiMonochrome { get; set; }
        /// <summary>Resolution of downsampled monochrome images.</summary>
        public DpiDownsample DownsampleDpiMonochrome { get; set; }
        /// <summary>Compression of monochrome images.</summary>
        public CompressionAlgorithm MonochromeCompression { get; set; }
        #endregion

        #region Fonts
        /// <summary>Embeds only the used characters of fonts.</summary>
        public bool SubsetFonts { get; set; }
        /// <summary>Embeds all fonts.</summary>
        public bool EmbedAllFonts { get; set; }
        /// <summary>Embeds no fonts.</summary>
        public bool NotEmbedFonts { get; set; }
        /// <summary>What happens when a font cannot be embedded.</summary>
        public FontEmbeddingFail OnEmbedFontsFails { get; set; }
        /// <summary>Embeds the standard base fonts too.</summary>
        public bool EmbedBaseFonts { get; set; }
        #endregion

        #region View
        /// <summary>Panel shown when the PDF opens.</summary>
        public OpenPageMode DocumentDisplay { get; set; }
        /// <summary>Page layout when the PDF opens.</summary>
        public PageLayout DocumentLayout { get; set; }
        /// <summary>Zoom when the PDF opens.</summary>
        public PageZoom DocumentZoom { get; set; }
        /// <summary>Page shown when the PDF opens (1 = first).</summary>
        public uint OpenPageNumber { get; set; }
        /// <summary>Centers the viewer window on the screen.</summary>
        public bool CenterWindowOnScreen { get; set; }
        #endregion
    }
}
