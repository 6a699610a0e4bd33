/*
 * Outlook's group on the "Settings" page of the advanced settings dialog: link conversion,
 * embedding the attachments and how several mails are turned into PDF (separate files, one PDF,
 * a portfolio), bound both ways to the SettingsOutlook passed in.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System.Windows.Forms;
    using Welvitor.OfficeAddin.Net.Common.Enums;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// Outlook settings group, appended to the settings pane by AddinManagerOutlook.
    /// </summary>
    public class SettingsGroupOutlook : GroupBox
    {
        #region Fields

        /// <summary>
        /// How several mails are converted; only meaningful when more than one item is selected.
        /// </summary>
        private readonly ComboBox groupingComboBox;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the group on the settings object, which it edits in place. The grouping items
        /// are in the ribbon's order, which is also the GroupingPDF order: separate PDF files, one
        /// PDF, PDF portfolio.
        /// </summary>
        public SettingsGroupOutlook(SettingsOutlook settings)
        {
            using (new StackTracer("SettingsGroupOutlook::SettingsGroupOutlook", settings))
            {
                SettingsPane.CreateGroup(this, Strings.Outlook_Settings_Group);
                SettingsPane.AddCheckBox(this, Strings.Office_Settings_Links_CheckBox, settings.ConvertLinks, v => settings.ConvertLinks = v);
                SettingsPane.AddCheckBox(this, Strings.Outlook_Settings_Attachments_CheckBox, settings.EmbedAttachments, v => settings.EmbedAttachments = v);
                groupingComboBox = SettingsPane.AddComboBox(this, Strings.Outlook_Settings_EmailsTo_ComboBox,
                                                            new[] { GroupingPDF.None, GroupingPDF.AllInOne, GroupingPDF.PDFPortfolio },
                                                            new[] { Strings.Outlook_Settings_EmailsTo_PDFFiles, Strings.Outlook_Settings_EmailsTo_PDFPackage, Strings.Outlook_Settings_EmailsTo_Portfolio },
                                                            settings.GroupingPDF, v => settings.GroupingPDF = v);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Enables the choice of how several mails are converted; the Outlook manager passes
        /// whether more than one item is selected.
        /// </summary>
        public void EnableMultipleEmailToOptions(bool enable)
        {
            using (new StackTracer("SettingsGroupOutlook::EnableMultipleEmailToOptions", enable))
            {
                groupingComboBox.Enabled = enable;
            }
        }

        #endregion
    }
}
