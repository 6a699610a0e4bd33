/*
 * Word's group on the "Settings" page of the advanced settings dialog: link conversion and
 * headings to bookmarks, bound both ways to the SettingsWord passed in.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System.Windows.Forms;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// Word settings group, appended to the settings pane by AddinManagerWord.
    /// </summary>
    public class SettingsGroupWord : GroupBox
    {
        #region Constructor

        /// <summary>
        /// Builds the group on the settings object, which it edits in place.
        /// </summary>
        public SettingsGroupWord(SettingsWord settings)
        {
            using (new StackTracer("SettingsGroupWord::SettingsGroupWord", settings))
            {
                SettingsPane.CreateGroup(this, Strings.Word_Settings_Group);
                SettingsPane.AddCheckBox(this, Strings.Office_Settings_Links_CheckBox, settings.ConvertLinks, v => settings.ConvertLinks = v);
                SettingsPane.AddCheckBox(this, Strings.Word_Settings_HeadingToBookmarks_CheckBox, settings.ConvertHeadingStylesToBookmarks, v => settings.ConvertHeadingStylesToBookmarks = v);
            }
        }

        #endregion
    }
}
