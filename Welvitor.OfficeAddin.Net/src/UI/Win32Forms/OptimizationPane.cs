/*
 * The "Optimization" page of the advanced settings dialog: the optimization preset, the image
 * settings for color, grayscale and monochrome images (conversion, resolution, compression, JPEG
 * quality) and the font embedding settings, bound both ways to the SettingsCreatePDF passed in.
 * Built from SettingsPane's builders; the pane sizes itself to its content.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System.Windows.Forms;
    using Welvitor.PdfCommon.Net.Enums.Creator;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;

    /// <summary>
    /// Optimization, image and font settings pane.
    /// </summary>
    public class OptimizationPane : UserControl
    {
        #region Value lists

        /// <summary>
        /// Preset values paired by index with the texts below; AddComboBox reads texts[i] for
        /// values[i], so both arrays must stay the same length and order, and a stored preset
        /// missing from the list is added under its enum name.
        /// </summary>
        private static readonly Optimization[] Optimizations = { Optimization.None, Optimization.Web, Optimization.Draft, Optimization.Professional, Optimization.Custom };
        private static readonly string[] OptimizationTexts = { "None", "Web", "Draft", "Professional printing", "Custom" };

        /// <summary>
        /// One resolution list shared by the color, grayscale and monochrome groups, so a change
        /// here shows in all three "Downsample to" lists.
        /// </summary>
        private static readonly DpiDownsample[] Dpis = { DpiDownsample.DpiTo72, DpiDownsample.DpiTo96, DpiDownsample.DpiTo120, DpiDownsample.DpiTo150,
                                                         DpiDownsample.DpiTo300, DpiDownsample.DpiTo360, DpiDownsample.DpiTo600, DpiDownsample.DpiTo1200 };
        private static readonly string[] DpiTexts = { "72 dpi", "96 dpi", "120 dpi", "150 dpi", "300 dpi", "360 dpi", "600 dpi", "1200 dpi" };

        /// <summary>
        /// Used by both the color and the grayscale groups; unlike the monochrome list, it offers
        /// JPEG and JPEG 2000 instead of the CCITT and JBIG2 entries.
        /// </summary>
        private static readonly CompressionAlgorithm[] ColorCompressions = { CompressionAlgorithm.Automatic, CompressionAlgorithm.None, CompressionAlgorithm.Zip,
                                                                             CompressionAlgorithm.Lzw, CompressionAlgorithm.RunLength, CompressionAlgorithm.Dct, CompressionAlgorithm.J2K };
        private static readonly string[] ColorCompressionTexts = { "Automatic", "None", "ZIP", "LZW", "Run length", "JPEG", "JPEG 2000" };

        /// <summary>
        /// Monochrome list: the first five entries match the color list, and the last three are the
        /// bilevel encodings.
        /// </summary>
        private static readonly CompressionAlgorithm[] MonochromeCompressions = { CompressionAlgorithm.Automatic, CompressionAlgorithm.None, CompressionAlgorithm.Zip,
                                                                                  CompressionAlgorithm.Lzw, CompressionAlgorithm.RunLength, CompressionAlgorithm.CcittFaxGroup3,
                                                                                  CompressionAlgorithm.CcittFaxGroup4, CompressionAlgorithm.JBig2 };
        private static readonly string[] MonochromeCompressionTexts = { "Automatic", "None", "ZIP", "LZW", "Run length", "CCITT Group 3", "CCITT Group 4", "JBIG2" };

        /// <summary>
        /// Shared by the color and grayscale JPEG quality rows.
        /// </summary>
        private static readonly JpgQuality[] Qualities = { JpgQuality.High, JpgQuality.Medium, JpgQuality.Low, JpgQuality.Lowest };
        private static readonly string[] QualityTexts = { "High", "Medium", "Low", "Lowest" };

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the pane on the settings object, which it edits in place: preset and color
        /// images and monochrome images in the left column, grayscale images and fonts on the right.
        /// </summary>
        public OptimizationPane(SettingsCreatePDF settings)
        {
            // Traces the whole build with the settings object as its argument.
            using (new StackTracer("OptimizationPane::OptimizationPane", settings))
            {
                // CreateGroup leaves an empty captioned box of 12 by 20 pixels that each Add call
                // grows around its new row.
                GroupBox group = SettingsPane.CreateGroup(new GroupBox(), "Optimization");
                // Selecting an entry writes the preset straight into settings; this pane does not
                // change any other setting when the preset changes.
                SettingsPane.AddComboBox(group, "Optimize for", Optimizations, OptimizationTexts, settings.DocumentOptimization, v => settings.DocumentOptimization = v);
                // First group in the column at x = Gap, so it lands at y = Gap; each later Stack
                // at the same x goes below it and widens all groups of that column to the widest.
                SettingsPane.Stack(this, group, SettingsPane.Gap);

                // Every control in this group writes its own property on each change, so the
                // settings object is already edited when the dialog closes.
                group = SettingsPane.CreateGroup(new GroupBox(), "Color images");
                SettingsPane.AddCheckBox(group, "Convert to grayscale", settings.ColorToGrayscale, v => settings.ColorToGrayscale = v);
                SettingsPane.AddCheckBox(group, "Keep original resolution", settings.KeepOriginalDpiColor, v => settings.KeepOriginalDpiColor = v);
                SettingsPane.AddComboBox(group, "Downsample to", Dpis, DpiTexts, settings.DownsampleDpiColor, v => settings.DownsampleDpiColor = v);
                SettingsPane.AddComboBox(group, "Compression", ColorCompressions, ColorCompressionTexts, settings.ColorCompression, v => settings.ColorCompression = v);
                SettingsPane.AddComboBox(group, "JPEG quality", Qualities, QualityTexts, settings.ColorJpgQuality, v => settings.ColorJpgQuality = v);
                SettingsPane.Stack(this, group, SettingsPane.Gap);

                // Monochrome images have no JPEG quality row, and their compression list is the
                // monochrome one.
                group = SettingsPane.CreateGroup(new GroupBox(), "Monochrome images");
                SettingsPane.AddCheckBox(group, "Keep original resolution", settings.KeepOriginalDpiMonochrome, v => settings.KeepOriginalDpiMonochrome = v);
                SettingsPane.AddComboBox(group, "Downsample to", Dpis, DpiTexts, settings.DownsampleDpiMonochrome, v => settings.DownsampleDpiMonochrome = v);
                SettingsPane.AddComboBox(group, "Compression", MonochromeCompressions, MonochromeCompressionTexts, settings.MonochromeCompression, v => settings.MonochromeCompression = v);
                SettingsPane.Stack(this, group, SettingsPane.Gap);

                // Must be taken after the whole left column is stacked: it is the right edge of
                // everything already in the pane plus Gap, e.g. left groups at x 6 and 250 wide
                // give 262. Groups stacked later on the left would not push this column.
                int right = SettingsPane.NextColumn(this);
                group = SettingsPane.CreateGroup(new GroupBox(), "Grayscale images");
                SettingsPane.AddCheckBox(group, "Convert to monochrome", settings.GrayscaleToMonochrome, v => settings.GrayscaleToMonochrome = v);
                SettingsPane.AddCheckBox(group, "Keep original resolution", settings.KeepOriginalDpiGrayscale, v => settings.KeepOriginalDpiGrayscale = v);
                SettingsPane.AddComboBox(group, "Downsample to", Dpis, DpiTexts, settings.DownsampleDpiGrayscale, v => settings.DownsampleDpiGrayscale = v);
                SettingsPane.AddComboBox(group, "Compression", ColorCompressions, ColorCompressionTexts, settings.GrayscaleCompression, v => settings.GrayscaleCompression = v);
                SettingsPane.AddComboBox(group, "JPEG quality", Qualities, QualityTexts, settings.GrayscaleJpgQuality, v => settings.GrayscaleJpgQuality = v);
                // Stack matches only controls whose Left equals right, so this group starts at the
                // top (y = Gap) beside the preset group, not below the left column.
                SettingsPane.Stack(this, group, right);

                group = SettingsPane.CreateGroup(new GroupBox(), "Fonts");
                // The four font options are separate check boxes; each writes only its own flag.
                SettingsPane.AddCheckBox(group, "Embed subsets of fonts", settings.SubsetFonts, v => settings.SubsetFonts = v);
                SettingsPane.AddCheckBox(group, "Embed all fonts", settings.EmbedAllFonts, v => settings.EmbedAllFonts = v);
                SettingsPane.AddCheckBox(group, "Do not embed fonts", settings.NotEmbedFonts, v => settings.NotEmbedFonts = v);
                SettingsPane.AddCheckBox(group, "Embed the standard base fonts", settings.EmbedBaseFonts, v => settings.EmbedBaseFonts = v);
                // Built inline with two values; a stored value outside them is added as a third
                // item under its enum name, so it is shown and kept.
                SettingsPane.AddComboBox(group, "When embedding fails", new[] { FontEmbeddingFail.Warning, FontEmbeddingFail.Cancel },
                                         new[] { "Warn and continue", "Cancel the creation" }, settings.OnEmbedFontsFails, v => settings.OnEmbedFontsFails = v);
                // Placed below the grayscale group; the final Fit inside Stack sizes the pane
                // around both columns, which the dialog then measures.
                SettingsPane.Stack(this, group, right);
            }
        }

        #endregion
    }
}
