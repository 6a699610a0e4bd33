/*
 * Key strings for encryption: the encryption level, owner and user passwords, a permission bit
 * set, and flags that require each password.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class SecurityOptions
    {
        public static readonly NativeConstant<string> DocumentEncryption = new NativeConstant<string>("PDFC_OPTIONS_ENCRYPTIONLEVEL");
        public static readonly NativeConstant<string> OwnerPassword = new NativeConstant<string>("PDFC_OPTIONS_OWNERPASSWORD");
        public static readonly NativeConstant<string> PermissionsBits = new NativeConstant<string>("PDFC_OPTIONS_PDFPERMISSIONBITS");
        /// <summary>
        /// Each password has its own key plus a separate Require key, and these fields hold key
        /// names only, never password values.
        /// </summary>
        public static readonly NativeConstant<string> RequireOwnerPassword = new NativeConstant<string>("PDFC_OPTIONS_REQUIREOWNERPASSWORD");
        public static readonly NativeConstant<string> RequireUserPassword = new NativeConstant<string>("PDFC_OPTIONS_REQUIREUSERPASSWORD");
        public static readonly NativeConstant<string> UserPassword = new NativeConstant<string>("PDFC_OPTIONS_USERPASSWORD");
    };
}
