/*
 * Outlook's creation settings: the shared ones plus attachment embedding and the classic toolbar's visibility.
 */
namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// PDF creation settings of the Outlook add-in.
    /// </summary>
    public class SettingsOutlook : SettingsCreatePDF
    {
        /// <summary>
        /// Default settings kept in that storage.
        /// </summary>
        public SettingsOutlook(ISettingsStorage storage)
            : base(storage)
        {
            EmbedAttachments = false;
            ToolBarVisible = true;
        }

        /// <summary>Embeds the email's attachments into its PDF.</summary>
        public bool EmbedAttachments { get; set; }
        /// <summary>Shows the classic toolbar (Outlook before 2010).</summary>
        public bool ToolBarVisible { get; set; }
    }
}
