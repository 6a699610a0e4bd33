/*
 * The add-in's help page is embedded in the assembly; at start-up it is written to
 * <temp>/Welvitor/WelvitorOfficeAddin.html, where a browser can open it, and deleted at shutdown.
 */
using System;
using System.IO;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Utils;

namespace Welvitor.OfficeAddin.Net.Common.Utils
{
    /// <summary>
    /// Extracts and removes the help file.
    /// </summary>
    public static class HelpFileHelper
    {
        #region Private members
        private const string HelpResourceName = "Welvitor.OfficeAddin.Net.UIResources.Help.WelvitorOfficeAddin.html";
        private const string HelpFileName = "WelvitorOfficeAddin.html";
        #endregion

        #region Public methods
        /// <summary>
        /// Writes the embedded help file to the temp folder (replacing an older copy). A missing resource is traced.
        /// </summary>
        public static void PrepareHelpFile()
        {
            using (new StackTracer("HelpFileHelper.PrepareHelpFile", HelpFilePath))
            {
                using (Stream input = typeof(HelpFileHelper).Assembly.GetManifestResourceStream(HelpResourceName))
                {
                    if (input == null)
                    {
                        Tracer.Instance.TraceWL3("Help resource {0} not found", HelpResourceName);
                        return;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(HelpFilePath));
                    using (Stream output = File.Create(HelpFilePath))
                    {
                        input.CopyTo(output);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the extracted help file, if any.
        /// </summary>
        public static void DeleteTempHelpFile()
        {
            using (new StackTracer("HelpFileHelper.DeleteTempHelpFile", HelpFilePath))
            {
                if (File.Exists(HelpFilePath))
                    File.Delete(HelpFilePath);
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// &lt;temp&gt;/Welvitor/WelvitorOfficeAddin.html
        /// </summary>
        private static string HelpFilePath
        {
            get { return Path.Combine(FileUtilities.GetTempDirectoryPath(), HelpFileName); }
        }
        #endregion
    }
}
