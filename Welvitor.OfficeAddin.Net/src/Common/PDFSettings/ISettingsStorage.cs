/*
 * Where a settings object keeps its values: a flat set of name/value texts, read and written as a whole.
 */
using System.Collections.Generic;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// Persistent store of settings as name/value texts.
    /// </summary>
    public interface ISettingsStorage
    {
        /// <summary>
        /// Reads every stored value; empty when nothing is stored. Names compare case-insensitively.
        /// </summary>
        IDictionary<string, string> Read();

        /// <summary>
        /// Replaces the stored values with the given ones.
        /// </summary>
        void Write(IDictionary<string, string> values);
    }
}
