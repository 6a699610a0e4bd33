/*
 * Per-host values under the product's registry key HKEY_CURRENT_USER\Software\WELVITOR\PRO: the caption of the
 * ribbon tab ("RibbonTabName", a string) and, for Outlook, the switch that hides creation from selected text
 * ("DisableCreationFromSelectedText", a DWORD; 1 = hidden).
 */
using System;
using Microsoft.Win32;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Common.Utils
{
    /// <summary>
    /// The add-in's values in the user's registry.
    /// </summary>
    public static class WelvitorAppData
    {
        #region Registry keys (under HKEY_CURRENT_USER)
        /// <summary>Key of the Word add-in.</summary>
        public const string WordRegKey = @"Software\WELVITOR\PRO\Word";
        /// <summary>Key of the Excel add-in.</summary>
        public const string ExcelRegKey = @"Software\WELVITOR\PRO\Excel";
        /// <summary>Key of the PowerPoint add-in.</summary>
        public const string PowerPointRegKey = @"Software\WELVITOR\PRO\PowerPoint";
        /// <summary>Key of the Outlook add-in.</summary>
        public const string OutlookRegKey = @"Software\WELVITOR\PRO\Outlook";
        #endregion

        #region Public methods
        /// <summary>
        /// Caption of the ribbon tab set for the host.
        /// </summary>
        /// <param name="appRegKey">one of the *RegKey constants</param>
        /// <returns>the value "RibbonTabName", or null when it is missing</returns>
        public static string GetRibbonTabName(string appRegKey)
        {
            return GetValue(appRegKey, "RibbonTabName") as string;
        }

        /// <summary>
        /// Whether creation from selected text is switched off in Outlook.
        /// </summary>
        /// <returns>true when the value "DisableCreationFromSelectedText" of the Outlook key is 1</returns>
        public static bool IsDisabledOutlookCreationFromSelectedText()
        {
            object value = GetValue(OutlookRegKey, "DisableCreationFromSelectedText");
            return value is int && (int)value == 1;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// A value under HKEY_CURRENT_USER\key; null when the key or the value is missing or cannot be read.
        /// </summary>
        private static object GetValue(string key, string name)
        {
            using (new StackTracer("WelvitorAppData.GetValue", key, name))
            {
                try
                {
                    using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(key))
                    {
                        return registryKey == null ? null : registryKey.GetValue(name);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return null;
                }
            }
        }
        #endregion
    }
}
