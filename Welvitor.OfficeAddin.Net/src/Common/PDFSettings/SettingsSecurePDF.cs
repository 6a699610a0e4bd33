/*
 * The security settings of secured PDFs: passwords, permissions and encryption. They are saved as all settings are
 * (the passwords as plain text in the INI file). Clone gives an independent copy on the same storage.
 */
using Welvitor.PdfCommon.Net.Enums.Creator;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// PDF security settings.
    /// </summary>
    public class SettingsSecurePDF : SettingsBase
    {
        /// <summary>
        /// Default settings kept in that storage.
        /// </summary>
        public SettingsSecurePDF(ISettingsStorage storage)
            : base(storage)
        {
            UserPassword = string.Empty;
            OwnerPassword = string.Empty;
            PermissionsBits = Restrictions.AllowAllPermissions;
            DocumentEncryption = EncryptionLevel.HighRC4;
        }

        /// <summary>A password is needed to open the PDF.</summary>
        public bool RequireUserPassword { get; set; }
        /// <summary>Password to open the PDF.</summary>
        public string UserPassword { get; set; }
        /// <summary>A password is needed to change the permissions.</summary>
        public bool RequireOwnerPassword { get; set; }
        /// <summary>Password to change the permissions.</summary>
        public string OwnerPassword { get; set; }
        /// <summary>What readers of the PDF may do.</summary>
        public Restrictions PermissionsBits { get; set; }
        /// <summary>Encryption of the PDF.</summary>
        public EncryptionLevel DocumentEncryption { get; set; }

        /// <summary>
        /// Copy of every value, kept in the same storage, so a later Save of the copy writes the same file.
        /// </summary>
        public SettingsSecurePDF Clone()
        {
            return (SettingsSecurePDF)MemberwiseClone();
        }
    }
}
