/*
 * Excel's creation settings: the shared ones plus sheets-to-bookmarks and what is printed.
 */
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// PDF creation settings of the Excel add-in.
    /// </summary>
    public class SettingsExcel : SettingsCreatePDF
    {
        /// <summary>
        /// Default settings kept in that storage.
        /// </summary>
        public SettingsExcel(ISettingsStorage storage)
            : base(storage)
        {
            ConvertSheetsToBookmarks = true;
            PrintingView = SheetsLayout.ActiveSheet;
        }

        /// <summary>Adds a bookmark per sheet.</summary>
        public bool ConvertSheetsToBookmarks { get; set; }
        /// <summary>Active sheet, whole workbook or selection.</summary>
        public SheetsLayout PrintingView { get; set; }
    }
}
