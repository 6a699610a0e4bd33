/*
 * PowerPoint's creation settings: the shared ones plus bookmarks, slide frames and the slide layout.
 */
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// PDF creation settings of the PowerPoint add-in.
    /// </summary>
    public class SettingsPowerPoint : SettingsCreatePDF
    {
        /// <summary>
        /// Default settings kept in that storage.
        /// </summary>
        public SettingsPowerPoint(ISettingsStorage storage)
            : base(storage)
        {
            AddBookmarks = true;
            FrameSlides = false;
            SlidesLayout = SlidesLayout.SingleSlides;
        }

        /// <summary>Adds a bookmark per slide.</summary>
        public bool AddBookmarks { get; set; }
        /// <summary>Draws a frame around each slide.</summary>
        public bool FrameSlides { get; set; }
        /// <summary>Slides, handouts or notes.</summary>
        public SlidesLayout SlidesLayout { get; set; }
    }
}
