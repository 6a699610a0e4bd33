/*
 * PowerPoint's group on the "Settings" page of the advanced settings dialog: link conversion,
 * bookmarks, slide frames and the slide layout, bound both ways to the SettingsPowerPoint passed
 * in.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System.Windows.Forms;
    using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// PowerPoint settings group, appended to the settings pane by AddinManagerPowerPoint.
    /// </summary>
    public class SettingsGroupPowerPoint : GroupBox
    {
        #region Constructor

        /// <summary>
        /// Builds the group on the settings object, which it edits in place. The layout items are
        /// in the ribbon's order: single slides, two-slide handouts, six-slide handouts, notes.
        /// </summary>
        public SettingsGroupPowerPoint(SettingsPowerPoint settings)
        {
            using (new StackTracer("SettingsGroupPowerPoint::SettingsGroupPowerPoint", settings))
            {
                SettingsPane.CreateGroup(this, Strings.PowerPoint_Settings_Group);
                SettingsPane.AddCheckBox(this, Strings.Office_Settings_Links_CheckBox, settings.ConvertLinks, v => settings.ConvertLinks = v);
                SettingsPane.AddCheckBox(this, Strings.PowerPoint_Settings_AddBookmarks_CheckBox, settings.AddBookmarks, v => settings.AddBookmarks = v);
                SettingsPane.AddCheckBox(this, Strings.PowerPoint_Settings_FrameSlides_CheckBox, settings.FrameSlides, v => settings.FrameSlides = v);
                SettingsPane.AddComboBox(this, Strings.PowerPoint_Settings_Layout_ComboBox,
                                         new[] { SlidesLayout.SingleSlides, SlidesLayout.TwoSlidesHandout, SlidesLayout.SixSlidesHandout, SlidesLayout.Notes },
                                         new[] { Strings.PowerPoint_Settings_Layout_SingleSlides, Strings.PowerPoint_Settings_Layout_TwoSlideHandouts,
                                                 Strings.PowerPoint_Settings_Layout_SixSlideHandouts, Strings.PowerPoint_Settings_Layout_Notes },
                                         settings.SlidesLayout, v => settings.SlidesLayout = v);
            }
        }

        #endregion
    }
}
