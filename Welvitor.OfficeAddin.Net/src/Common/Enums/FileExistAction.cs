/*
 * What happens when the target PDF already exists.
 */
namespace Welvitor.OfficeAddin.Net.Common.Enums
{
    /// <summary>
    /// Action taken when the target file exists.
    /// </summary>
    public enum FileExistAction
    {
        /// <summary>
        /// The existing file is replaced.
        /// </summary>
        Overwrite = 0,
        /// <summary>
        /// Both are kept: a number is appended to the new file's name.
        /// </summary>
        RenameOnClash = 1
    }
}
