/*
 * Excel's group on the "Settings" page of the advanced settings dialog: link conversion, sheets
 * to bookmarks and what to include (active sheets, workbook, selection), bound both ways to the
 * SettingsExcel passed in.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System.Windows.Forms;
    using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// Excel settings group, appended to the settings pane by AddinManagerExcel.
    /// </summary>
    public class SettingsGroupExcel : GroupBox
    {
        #region Constructor

        /// <summary>
        /// Builds the group on the settings object, which it edits in place. The include items
        /// are in the ribbon's order: active sheets, entire workbook, selection.
        /// </summary>
        public SettingsGroupExcel(SettingsExcel settings)
        {
            using (new StackTracer("SettingsGroupExcel::SettingsGroupExcel", settings))
            {
                SettingsPane.CreateGroup(this, Strings.Excel_Settings_Group);
                SettingsPane.AddCheckBox(this, Strings.Office_Settings_Links_CheckBox, settings.ConvertLinks, v => settings.ConvertLinks = v);
                SettingsPane.AddCheckBox(this, Strings.Excel_Settings_SheetsToBookmarks_CheckBox, settings.ConvertSheetsToBookmarks, v => settings.ConvertSheetsToBookmarks = v);
                SettingsPane.AddComboBox(this, Strings.Excel_Settings_Include_ComboBox,
                                         new[] { SheetsLayout.ActiveSheet, SheetsLayout.All, SheetsLayout.Selection },
                                         new[] { Strings.Excel_Settings_Include_ActiveSheets, Strings.Excel_Settings_Include_Workbook, Strings.Excel_Settings_Include_Selection },
                                         settings.PrintingView, v => settings.PrintingView = v);
            }
        }

        #endregion
    }
}
