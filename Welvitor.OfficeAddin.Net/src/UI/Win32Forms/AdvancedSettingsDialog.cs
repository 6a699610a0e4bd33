/*
 * The advanced settings dialog: a tab control with the pages "tabPageSettings",
 * "tabPageOptimization" and "tabPageView", which AddinManagerBase fills with the settings panes
 * (it finds the pages by name), and OK/Cancel buttons below them. AddinManagerBase undocks the tab
 * control, sizes it from the panes and docks it again; the form follows that size, so the tab
 * control keeps it once docked to fill the space above the buttons.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// Dialog holding the settings, optimization and view panes.
    /// </summary>
    public class AdvancedSettingsDialog : Form
    {
        #region Fields

        /// <summary>
        /// Tab control holding the three pages, docked to fill the form above the buttons.
        /// </summary>
        public TabControl tabControl;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the empty pages and the buttons; OK and Cancel close the dialog with their
        /// DialogResult, Enter and Escape press them.
        /// </summary>
        public AdvancedSettingsDialog()
        {
            using (new StackTracer("AdvancedSettingsDialog::AdvancedSettingsDialog"))
            {
                Text = Strings.AddinFriendlyName;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterScreen;
                ClientSize = new Size(400, 300);

                tabControl = new TabControl { Dock = DockStyle.Fill };
                tabControl.TabPages.Add(new TabPage("Settings") { Name = "tabPageSettings" });
                tabControl.TabPages.Add(new TabPage("Optimization") { Name = "tabPageOptimization" });
                tabControl.TabPages.Add(new TabPage("View") { Name = "tabPageView" });

                // OK and Cancel at the right end of a strip along the bottom.
                Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Top | AnchorStyles.Right };
                Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Top | AnchorStyles.Right };
                Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = okButton.Height + 2 * SettingsPane.Gap };
                buttons.Width = ClientSize.Width;
                cancelButton.Location = new Point(buttons.Width - SettingsPane.Gap - cancelButton.Width, SettingsPane.Gap);
                okButton.Location = new Point(cancelButton.Left - SettingsPane.Gap - okButton.Width, SettingsPane.Gap);
                buttons.Controls.Add(okButton);
                buttons.Controls.Add(cancelButton);
                AcceptButton = okButton;
                CancelButton = cancelButton;

                // Added first so that it is docked last and fills what the buttons leave.
                Controls.Add(tabControl);
                Controls.Add(buttons);

                // The tab strip counts in DisplayRectangle only once the handle exists (Mono), and
                // AddinManagerBase measures the frame around the pages from it.
                IntPtr handle = tabControl.Handle;

                // A size given to the undocked tab control becomes the size of the form's area
                // above the buttons.
                tabControl.SizeChanged += (s, e) =>
                {
                    if (tabControl.Dock == DockStyle.None)
                    {
                        ClientSize = new Size(tabControl.Width, tabControl.Height + buttons.Height);
                    }
                };
            }
        }

        #endregion
    }
}
