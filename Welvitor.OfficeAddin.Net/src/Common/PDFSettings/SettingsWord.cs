/*
 * Word's creation settings: the shared ones plus the heading-styles-to-bookmarks switch.
 */
namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// PDF creation settings of the Word add-in.
    /// </summary>
    public class SettingsWord : SettingsCreatePDF
    {
        /// <summary>
        /// Default settings kept in that storage.
        /// </summary>
        public SettingsWord(ISettingsStorage storage)
            : base(storage)
        {
            ConvertHeadingStylesToBookmarks = true;
        }

        /// <summary>Turns heading styles into PDF bookmarks.</summary>
        public bool ConvertHeadingStylesToBookmarks { get; set; }
    }
}
