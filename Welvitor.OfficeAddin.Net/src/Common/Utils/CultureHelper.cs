/*
 * The culture of the add-in's texts: the user interface culture of the host's thread follows the user's culture,
 * and the two-letter language name goes with the creation success event.
 */
using System.Globalization;
using System.Threading;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Common.Utils
{
    /// <summary>
    /// Culture of the add-in.
    /// </summary>
    public static class CultureHelper
    {
        /// <summary>
        /// Sets the culture for the current thread: its user interface culture (which selects the texts of the
        /// resources) becomes the user's culture.
        /// </summary>
        public static void InitializeCulture()
        {
            using (new StackTracer("CultureHelper.InitializeCulture", CultureInfo.CurrentCulture.Name))
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Two-letter language name of the current user interface culture, e.g. "en".
        /// </summary>
        public static string CurrentCultureLangName
        {
            get { return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName; }
        }
    }
}
