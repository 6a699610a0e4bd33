/*
 * File and folder helpers of the converters: the add-in's temp folders (<temp>/Welvitor/<unique>), the target of a
 * PDF (Save-As dialog or folder picker when PromptForFilename is on, otherwise the folder that TargetFolderType
 * selects), checks that the target folder is writable and that a path fits the Windows MAX_PATH limit, and file
 * name helpers. The last folder chosen in a dialog is kept as TargetRecentFolder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Wrappers;
using Welvitor.PdfCommon.Net.Enums.Creator;

namespace Welvitor.OfficeAddin.Net.Utils
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public static class FileUtilities
    {
        #region Private members
        /// <summary>
        /// Windows MAX_PATH: a full path has at most 259 characters plus the terminating null.
        /// </summary>
        private const int MaxPath = 260;
        private const string PdfFilter = "PDF files (*.pdf)|*.pdf";
        /// <summary>
        /// Characters Windows does not allow in file names (besides the control characters).
        /// </summary>
        private static readonly char[] invalidFileNameChars = "\"<>|:*?\\/".ToCharArray().Union(Path.GetInvalidFileNameChars()).ToArray();
        #endregion

        #region Temp folders
        /// <summary>
        /// Root of the add-in's temp folders: &lt;temp&gt;/Welvitor.
        /// </summary>
        public static string GetTempDirectoryPath()
        {
            return Path.Combine(Path.GetTempPath(), "Welvitor");
        }

        /// <summary>
        /// Creates a new, empty folder with a unique name under <see cref="GetTempDirectoryPath"/>.
        /// </summary>
        /// <returns>its full path</returns>
        public static string CreateTempDirectory()
        {
            string path = Path.Combine(GetTempDirectoryPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
        #endregion

        #region Target of the PDF
        /// <summary>
        /// Folder that the settings select: the specific folder, the recent folder, or the source file's folder; My
        /// Documents for the system folder and whenever the selected folder is empty.
        /// </summary>
        /// <param name="settings">creation settings</param>
        /// <param name="sourceFile">source file (may be "" or a bare name)</param>
        public static string GetInitialDirectory(SettingsCreatePDF settings, string sourceFile)
        {
            string folder = null;
            try
            {
                switch (settings.TargetFolderType)
                {
                    case PDFTargetFolderType.SpecificFolder:
                        folder = settings.TargetSpecificFolder;
                        break;
                    case PDFTargetFolderType.RecentFolder:
                        folder = settings.TargetRecentFolder;
                        break;
                    case PDFTargetFolderType.OriginalFileFolder:
                        folder = string.IsNullOrEmpty(sourceFile) ? null : Path.GetDirectoryName(sourceFile);
                        break;
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }
            return string.IsNullOrEmpty(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : folder;
        }

        /// <summary>
        /// Full name of the PDF to create: chosen in a Save-As dialog (named after the source, starting in
        /// <see cref="GetInitialDirectory"/>) when PromptForFilename is on, otherwise the source's name with ".pdf" in
        /// that folder.
        /// </summary>
        /// <returns>the full name, or "" when the dialog is cancelled</returns>
        public static string ChoosePDFFileName(SettingsCreatePDF settings, string sourceFileName)
        {
            using (new StackTracer("FileUtilities.ChoosePDFFileName", sourceFileName))
            {
                string folder = GetInitialDirectory(settings, sourceFileName);
                string name = Path.GetFileNameWithoutExtension(sourceFileName ?? string.Empty) + ".pdf";
                if (!settings.PromptForFilename)
                    return Path.Combine(folder, name);

                using (var dialog = new SaveFileDialog())
                {
                    dialog.Filter = PdfFilter;
                    dialog.DefaultExt = "pdf";
                    dialog.AddExtension = true;
                    dialog.OverwritePrompt = true;
                    dialog.InitialDirectory = folder;
                    dialog.FileName = name;
                    if (dialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(dialog.FileName))
                        return string.Empty;

                    settings.TargetRecentFolder = Path.GetDirectoryName(dialog.FileName);
                    return dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Folder for several PDFs: chosen in a folder picker when PromptForFilename is on, otherwise
        /// <see cref="GetInitialDirectory"/>.
        /// </summary>
        /// <returns>the folder, or "" when the picker is cancelled</returns>
        public static string ChooseDirectoryName(SettingsCreatePDF settings, string sourceFileName)
        {
            using (new StackTracer("FileUtilities.ChooseDirectoryName", sourceFileName))
            {
                string folder = GetInitialDirectory(settings, sourceFileName);
                return settings.PromptForFilename ? BrowseForFolder(settings, folder) : folder;
            }
        }

        /// <summary>
        /// Checks that a file can be created in the folder. While it cannot, the user is told so and picks another
        /// folder, which replaces the given one.
        /// </summary>
        /// <returns>false when the user cancels the folder picker</returns>
        public static bool ValidateAccessibleDirectory(ref string folder, SettingsCreatePDF settings, string sourceFileName)
        {
            using (new StackTracer("FileUtilities.ValidateAccessibleDirectory", folder, sourceFileName))
            {
                while (!IsWritableDirectory(folder))
                {
                    string message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_IncorrectSourceFileOrTargetDirectory, Environment.NewLine, folder);
                    MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    string chosen = BrowseForFolder(settings, string.IsNullOrEmpty(folder) ? GetInitialDirectory(settings, sourceFileName) : folder);
                    if (string.IsNullOrEmpty(chosen))
                        return false;
                    folder = chosen;
                }
                return true;
            }
        }

        /// <summary>
        /// Checks the Windows MAX_PATH limit for the file in the folder; when the path is too long and shortening is
        /// allowed, the file name (without its extension) is cut so that the path fits.
        /// </summary>
        /// <param name="folder">target folder</param>
        /// <param name="fileName">file name, possibly shortened</param>
        /// <param name="shortenFileName">whether the name may be shortened</param>
        /// <returns>false when the path does not fit</returns>
        public static bool ValidateFilePath(string folder, ref string fileName, bool shortenFileName)
        {
            int excess = Path.Combine(folder ?? string.Empty, fileName ?? string.Empty).Length - (MaxPath - 1);
            if (excess <= 0)
                return true;

            string extension = Path.GetExtension(fileName);
            string stem = Path.GetFileNameWithoutExtension(fileName);
            if (!shortenFileName || stem.Length - excess < 1)
                return false;

            fileName = stem.Substring(0, stem.Length - excess).TrimEnd() + extension;
            return Path.Combine(folder ?? string.Empty, fileName).Length <= MaxPath - 1;
        }
        #endregion

        #region File names
        /// <summary>
        /// Sets or replaces the extension of the path ("x." with ".msg" gives "x.msg"; an empty extension removes it).
        /// When the file must not be overwritten and exists, " (n)" is appended to the name with the first free n.
        /// </summary>
        public static string GetChangedFileName(string path, string ext, bool overwrite)
        {
            string result = Path.ChangeExtension(path, string.IsNullOrEmpty(ext) ? null : ext);
            if (overwrite || !File.Exists(result))
                return result;

            string folder = Path.GetDirectoryName(result);
            string stem = Path.GetFileNameWithoutExtension(result);
            string extension = Path.GetExtension(result);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "{0} ({1}){2}", stem, i, extension));
                if (!File.Exists(candidate))
                    return candidate;
            }
        }

        /// <summary>
        /// Replaces every character that Windows does not allow in a file name by the replacement.
        /// </summary>
        public static string EscapeInvalidFilePath(string name, string replacement)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            var result = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (c < ' ' || invalidFileNameChars.Contains(c))
                    result.Append(replacement);
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>
        /// Lets the user pick files to convert.
        /// </summary>
        /// <param name="settings">creation settings (start folder when none is given)</param>
        /// <param name="initialDir">start folder, or ""</param>
        /// <param name="pattern">file pattern, used when no filter is given</param>
        /// <param name="filter">dialog filter ("text|pattern" pairs)</param>
        /// <returns>the chosen files; empty when cancelled</returns>
        public static IEnumerable<string> ChooseFileInOpenFileDialog(SettingsCreatePDF settings, string initialDir, string pattern, string filter)
        {
            using (new StackTracer("FileUtilities.ChooseFileInOpenFileDialog", initialDir, pattern))
            {
                using (var dialog = new OpenFileDialog())
                {
                    dialog.Multiselect = true;
                    dialog.CheckFileExists = true;
                    dialog.Filter = string.IsNullOrEmpty(filter) ? pattern + "|" + pattern : filter;
                    dialog.InitialDirectory = string.IsNullOrEmpty(initialDir) ? GetInitialDirectory(settings, string.Empty) : initialDir;
                    return dialog.ShowDialog() == DialogResult.OK ? dialog.FileNames : new string[0];
                }
            }
        }

        /// <summary>
        /// Extension of Word's default document format in that version: ".docx" from Office 2007, else ".doc".
        /// </summary>
        public static string GetDefaultFormatDoc(OfficeVersion version)
        {
            return version >= OfficeVersion.Office2007 ? ".docx" : ".doc";
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Folder picker starting in that folder; the chosen folder becomes the recent folder.
        /// </summary>
        /// <returns>the folder, or "" when cancelled</returns>
        private static string BrowseForFolder(SettingsCreatePDF settings, string folder)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = true;
                dialog.SelectedPath = folder;
                if (dialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(dialog.SelectedPath))
                    return string.Empty;

                settings.TargetRecentFolder = dialog.SelectedPath;
                return dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Whether the folder exists and a file can be created and deleted in it.
        /// </summary>
        private static bool IsWritableDirectory(string folder)
        {
            try
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    return false;

                string probe = Path.Combine(folder, "~welvitor_" + Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
                return true;
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                return false;
            }
        }
        #endregion
    }
}
