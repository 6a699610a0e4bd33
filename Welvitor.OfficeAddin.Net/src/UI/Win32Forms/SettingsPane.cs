/*
 * The "Settings" page of the advanced settings dialog: the creation options (secure, PDF/A,
 * tagged) and the general options (prompt, open, summary, target folder), bound both ways to the
 * SettingsCreatePDF passed in. Each control shows the value when built and writes it back on every
 * change, so the dialog's caller saves on OK and reloads on Cancel. The host manager appends its own
 * group with AddControl. The pane sizes itself to its content, because the dialog is sized from the
 * pane sizes right after they are built. The internal static builders, shared by the other panes,
 * groups and the security dialog, place controls at computed positions (label column, rows, stacked
 * groups) rather than through AutoSize, whose results differ between .NET and Mono.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Welvitor.PdfCommon.Net.Enums.Creator;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// General creation settings pane; host groups are appended below with AddControl.
    /// </summary>
    public class SettingsPane : UserControl
    {
        #region Constructor

        /// <summary>
        /// Builds the pane on the settings object, which it edits in place. Outlook offers no
        /// "original file folder" target, so its target list stops at the recent folder.
        /// </summary>
        public SettingsPane(SettingsCreatePDF settings, bool isOutlook)
        {
            using (new StackTracer("SettingsPane::SettingsPane", settings, isOutlook))
            {
                GroupBox creation = CreateGroup(new GroupBox(), Strings.Creation_Group);
                AddCheckBox(creation, Strings.Creation_Secure_CheckBox, settings.CreationSecure, v => settings.CreationSecure = v);
                AddCheckBox(creation, Strings.Creation_PDFA_CheckBox, settings.CreationPDFA, v => settings.CreationPDFA = v);
                AddCheckBox(creation, Strings.Creation_TaggedPDF_CheckBox, settings.CreationTaggedPDF, v => settings.CreationTaggedPDF = v);
                Stack(this, creation, Gap);

                GroupBox general = CreateGroup(new GroupBox(), Strings.General_Settings_Group);
                AddCheckBox(general, Strings.General_Settings_Prompt_CheckBox, settings.PromptForFilename, v => settings.PromptForFilename = v);
                AddCheckBox(general, Strings.General_Settings_Open_CheckBox, settings.OpenPDFFileAfterCreation, v => settings.OpenPDFFileAfterCreation = v);
                AddCheckBox(general, Strings.General_Settings_Summary_CheckBox, settings.ConvertDocumentSummary, v => settings.ConvertDocumentSummary = v);

                PDFTargetFolderType[] targets = isOutlook
                    ? new[] { PDFTargetFolderType.SystemFolder, PDFTargetFolderType.SpecificFolder, PDFTargetFolderType.RecentFolder }
                    : new[] { PDFTargetFolderType.SystemFolder, PDFTargetFolderType.SpecificFolder, PDFTargetFolderType.RecentFolder, PDFTargetFolderType.OriginalFileFolder };
                string[] targetTexts = { Strings.General_Settings_TargetPath_SystemFolder, Strings.General_Settings_TargetPath_SpecificFolder,
                                         Strings.General_Settings_TargetPath_RecentFolder, Strings.General_Settings_TargetPath_OriginalFileFolder };
                ComboBox target = AddComboBox(general, Strings.General_Settings_TargetPath_ComboBox, targets, targetTexts, settings.TargetFolderType, v => settings.TargetFolderType = v);
                Control specific = AddFolderBox(general, Strings.General_Settings_TargetPath_SpecificFolder, settings.TargetSpecificFolder, v => settings.TargetSpecificFolder = v);
                Control recent = AddFolderBox(general, Strings.General_Settings_TargetPath_RecentFolder, settings.TargetRecentFolder, v => settings.TargetRecentFolder = v);

                // Each folder row is editable only while its folder type is chosen.
                EventHandler enableFolders = (s, e) =>
                {
                    specific.Enabled = settings.TargetFolderType == PDFTargetFolderType.SpecificFolder;
                    recent.Enabled = settings.TargetFolderType == PDFTargetFolderType.RecentFolder;
                };
                target.SelectedIndexChanged += enableFolders;
                enableFolders(null, EventArgs.Empty);
                Stack(this, general, Gap);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends a host group below the general settings and grows the pane to fit it.
        /// </summary>
        public void AddControl(Control control)
        {
            using (new StackTracer("SettingsPane::AddControl", control))
            {
                Stack(this, control, Gap);
            }
        }

        #endregion

        #region Builders shared by the panes, groups and dialogs

        /// <summary>
        /// Space between groups and around the content, in pixels.
        /// </summary>
        internal const int Gap = 6;

        /// <summary>
        /// Top of the first row in a group box, below its caption.
        /// </summary>
        private const int GroupTop = 20;

        /// <summary>
        /// Puts the control in the column that starts at x, below what that column already holds,
        /// gives the column's controls the width of the widest, and sizes the parent around its
        /// children.
        /// </summary>
        internal static void Stack(Control parent, Control child, int x)
        {
            int y = Gap, width = child.Width;
            foreach (Control c in parent.Controls)
            {
                if (c.Left == x)
                {
                    y = Math.Max(y, c.Bottom + Gap);
                    width = Math.Max(width, c.Width);
                }
            }
            child.Location = new Point(x, y);
            parent.Controls.Add(child);
            foreach (Control c in parent.Controls)
            {
                if (c.Left == x)
                {
                    c.Width = width;
                }
            }
            Fit(parent, Gap);
        }

        /// <summary>
        /// Left edge of a new column to the right of everything the parent holds.
        /// </summary>
        internal static int NextColumn(Control parent)
        {
            int x = Gap;
            foreach (Control c in parent.Controls)
            {
                x = Math.Max(x, c.Right + Gap);
            }
            return x;
        }

        /// <summary>
        /// Sizes the control around its children plus the margin on the right and at the bottom.
        /// </summary>
        internal static void Fit(Control parent, int margin)
        {
            int width = 0, height = 0;
            foreach (Control c in parent.Controls)
            {
                width = Math.Max(width, c.Right);
                height = Math.Max(height, c.Bottom);
            }
            parent.ClientSize = new Size(width + margin, height + margin);
        }

        /// <summary>
        /// Captions an empty group box that the Add methods fill row by row.
        /// </summary>
        internal static GroupBox CreateGroup(GroupBox group, string text)
        {
            group.Text = text;
            group.Size = new Size(2 * Gap, GroupTop);
            return group;
        }

        /// <summary>
        /// Adds a check box on its own row, checked from the value and writing it on change.
        /// </summary>
        internal static CheckBox AddCheckBox(GroupBox group, string text, bool value, Action<bool> set)
        {
            CheckBox checkBox = new CheckBox { Text = text, Checked = value, AutoSize = true };
            checkBox.Size = checkBox.PreferredSize;
            checkBox.Location = new Point(2 * Gap, NextRow(group));
            checkBox.CheckedChanged += (s, e) => set(checkBox.Checked);
            group.Controls.Add(checkBox);
            Fit(group, 2 * Gap);
            return checkBox;
        }

        /// <summary>
        /// Adds a labelled drop-down list of the given values (texts by index). A current value
        /// missing from the list is added under its own name so that it is shown and kept.
        /// </summary>
        internal static ComboBox AddComboBox<T>(GroupBox group, string label, T[] values, string[] texts, T value, Action<T> set)
        {
            ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            for (int i = 0; i < values.Length; i++)
            {
                comboBox.Items.Add(new ComboItem(values[i], texts[i]));
            }
            int index = Array.IndexOf(values, value);
            if (index < 0)
            {
                index = comboBox.Items.Add(new ComboItem(value, value.ToString()));
            }
            // Wide enough for the longest text plus the drop-down arrow.
            foreach (object item in comboBox.Items)
            {
                comboBox.Width = Math.Max(comboBox.Width, TextRenderer.MeasureText(item.ToString(), comboBox.Font).Width + 30);
            }
            comboBox.SelectedIndex = index;
            comboBox.SelectedIndexChanged += (s, e) => set((T)((ComboItem)comboBox.SelectedItem).Value);
            AddRow(group, label, comboBox);
            return comboBox;
        }

        /// <summary>
        /// Adds a labelled text box showing the value and writing its text on change.
        /// </summary>
        internal static TextBox AddTextBox(GroupBox group, string label, string value, Action<string> set)
        {
            TextBox textBox = new TextBox { Text = value ?? string.Empty, Width = 160 };
            textBox.TextChanged += (s, e) => set(textBox.Text);
            AddRow(group, label, textBox);
            return textBox;
        }

        /// <summary>
        /// Adds a labelled folder text box with a "..." button that picks the folder; returns the
        /// panel holding both, so the row can be enabled as one.
        /// </summary>
        internal static Control AddFolderBox(GroupBox group, string label, string value, Action<string> set)
        {
            TextBox textBox = new TextBox { Text = value ?? string.Empty, Width = 200 };
            textBox.TextChanged += (s, e) => set(textBox.Text);
            Button browse = new Button { Text = "...", Size = new Size(30, textBox.Height + 4), Left = textBox.Right + 2 };
            textBox.Top = 2;
            browse.Click += (s, e) =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = textBox.Text })
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        textBox.Text = dialog.SelectedPath;
                    }
                }
            };
            Panel row = new Panel { Size = new Size(browse.Right, browse.Height) };
            row.Controls.Add(textBox);
            row.Controls.Add(browse);
            AddRow(group, label, row);
            return row;
        }

        /// <summary>
        /// Adds a row of a label (the text with a colon) and the control; the controls of all
        /// labelled rows start together, right of the widest label of the group.
        /// </summary>
        internal static void AddRow(GroupBox group, string label, Control control)
        {
            int y = NextRow(group);
            Label text = new Label { Text = label + ":", AutoSize = true, Tag = control };
            text.Size = text.PreferredSize;
            text.Location = new Point(2 * Gap, y + (control.Height - text.Height) / 2);
            control.Top = y;
            group.Controls.Add(text);
            group.Controls.Add(control);

            int x = 0;
            foreach (Control c in group.Controls)
            {
                if (c.Tag is Control)
                {
                    x = Math.Max(x, c.Right + Gap);
                }
            }
            foreach (Control c in group.Controls)
            {
                if (c.Tag is Control)
                {
                    ((Control)c.Tag).Left = x;
                }
            }
            Fit(group, 2 * Gap);
        }

        /// <summary>
        /// Top of the next row: below the lowest control of the group.
        /// </summary>
        private static int NextRow(GroupBox group)
        {
            int y = GroupTop;
            foreach (Control c in group.Controls)
            {
                y = Math.Max(y, c.Bottom + 4);
            }
            return y;
        }

        /// <summary>
        /// Drop-down item: a setting value and the text shown for it.
        /// </summary>
        private sealed class ComboItem
        {
            public ComboItem(object value, string text)
            {
                Value = value;
                Text = text;
            }

            public object Value { get; private set; }
            public string Text { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }

        #endregion
    }
}
