/*
 * The security dialog shown before a secure PDF is created: the password to open the document,
 * the permissions password with the permissions it guards, and the encryption level. It edits the
 * SettingsSecurePDF passed in on every change; AddinManagerBase saves on OK and puts back a clone
 * taken before the dialog on Cancel. OK is enabled only while every required password is filled in.
 * Each permission check box stands for the Restrictions flag of that permission, whose bits above
 * AllProhibited are the PDF permission bits: checked sets them (the permission is granted),
 * unchecked clears them, and bits of no check box are kept.
 */
namespace Welvitor.OfficeAddin.Net.UI.Win32Forms
{
    using System.Drawing;
    using System.Windows.Forms;
    using Welvitor.PdfCommon.Net.Enums.Creator;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    /// <summary>
    /// Dialog editing the PDF security settings.
    /// </summary>
    public class CreateSecureDialog : Form
    {
        #region Value lists

        private static readonly Restrictions[] Permissions = { Restrictions.Printing, Restrictions.ContentModifying, Restrictions.ContentCopying,
                                                               Restrictions.AnnotationAdding, Restrictions.FormFieldsFillingRevision3,
                                                               Restrictions.Assembly, Restrictions.EnableVisuallyImpaired };
        private static readonly string[] PermissionTexts = { "Allow printing", "Allow changing the document", "Allow copying of text and images",
                                                             "Allow comments", "Allow filling in form fields", "Allow page assembly (insert, delete, rotate)",
                                                             "Allow text access for screen readers" };

        private static readonly EncryptionLevel[] Levels = { EncryptionLevel.None, EncryptionLevel.LowRC4, EncryptionLevel.HighRC4,
                                                             EncryptionLevel.HighAes, EncryptionLevel.HighestAes };
        private static readonly string[] LevelTexts = { "None", "40-bit RC4", "128-bit RC4", "128-bit AES", "256-bit AES" };

        #endregion

        #region Fields

        private readonly SettingsSecurePDF settings;
        private readonly CheckBox requireUser, requireOwner;
        private readonly TextBox userPassword, ownerPassword;
        private readonly Button okButton;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the dialog on the security settings, which it edits in place.
        /// </summary>
        public CreateSecureDialog(SettingsSecurePDF settings)
        {
            using (new StackTracer("CreateSecureDialog::CreateSecureDialog", settings))
            {
                this.settings = settings;
                Text = Strings.AddinFriendlyName;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterScreen;

                GroupBox group = SettingsPane.CreateGroup(new GroupBox(), "Document open password");
                requireUser = SettingsPane.AddCheckBox(group, "Require a password to open the document", settings.RequireUserPassword, v => settings.RequireUserPassword = v);
                userPassword = SettingsPane.AddTextBox(group, "Password", settings.UserPassword, v => settings.UserPassword = v);
                SettingsPane.Stack(this, group, SettingsPane.Gap);

                group = SettingsPane.CreateGroup(new GroupBox(), "Permissions");
                requireOwner = SettingsPane.AddCheckBox(group, "Restrict printing and editing of the document with a password", settings.RequireOwnerPassword, v => settings.RequireOwnerPassword = v);
                ownerPassword = SettingsPane.AddTextBox(group, "Password", settings.OwnerPassword, v => settings.OwnerPassword = v);
                for (int i = 0; i < Permissions.Length; i++)
                {
                    uint bits = (uint)Permissions[i] & ~(uint)Restrictions.AllProhibited;
                    SettingsPane.AddCheckBox(group, PermissionTexts[i], ((uint)settings.PermissionsBits & bits) == bits, v =>
                    {
                        uint value = (uint)settings.PermissionsBits | (uint)Restrictions.AllProhibited;
                        settings.PermissionsBits = (Restrictions)(v ? value | bits : value & ~bits);
                    });
                }
                SettingsPane.Stack(this, group, SettingsPane.Gap);

                group = SettingsPane.CreateGroup(new GroupBox(), "Encryption");
                SettingsPane.AddComboBox(group, "Encryption level", Levels, LevelTexts, settings.DocumentEncryption, v => settings.DocumentEncryption = v);
                SettingsPane.Stack(this, group, SettingsPane.Gap);

                // OK and Cancel in the bottom right corner.
                okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
                Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                cancelButton.Location = new Point(group.Right - cancelButton.Width, group.Bottom + SettingsPane.Gap);
                okButton.Location = new Point(cancelButton.Left - SettingsPane.Gap - okButton.Width, cancelButton.Top);
                Controls.Add(okButton);
                Controls.Add(cancelButton);
                SettingsPane.Fit(this, SettingsPane.Gap);
                AcceptButton = okButton;
                CancelButton = cancelButton;

                userPassword.PasswordChar = ownerPassword.PasswordChar = '*';
                userPassword.TextChanged += (s, e) => UpdateState();
                ownerPassword.TextChanged += (s, e) => UpdateState();
                requireUser.CheckedChanged += (s, e) => UpdateState();
                requireOwner.CheckedChanged += (s, e) => UpdateState();
                UpdateState();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Enables each password box with its check box, and OK only while every required
        /// password is filled in.
        /// </summary>
        private void UpdateState()
        {
            userPassword.Enabled = requireUser.Checked;
            ownerPassword.Enabled = requireOwner.Checked;
            okButton.Enabled = (!settings.RequireUserPassword || !string.IsNullOrEmpty(settings.UserPassword))
                            && (!settings.RequireOwnerPassword || !string.IsNullOrEmpty(settings.OwnerPassword));
        }

        #endregion
    }
}
