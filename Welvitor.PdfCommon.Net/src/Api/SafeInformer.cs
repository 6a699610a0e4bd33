/*
 * Static log entry points that take a module identification, a composite format string and its
 * arguments; the bodies are empty, so each call returns with no effect.
 */
using System;

namespace Welvitor.PdfCommon.Net.Api
{
    public static class SafeInformer
    {
        public static void LogException(ModuleIdentification identification, Exception exception)
        {
        }

        public static void LogInfoMessage(ModuleIdentification identification, string message, params object[] arguments)
        {
        }

        public static void LogVerboseMessage(ModuleIdentification identification, string message, params object[] arguments)
        {
        }
    }
}
