/*
 * The add-in's trace file: <ApplicationData>/Welvitor/Logs/WelvitorOfficeAddin.log, appended to by every thread.
 * Each entry is one line: local time, managed thread id in brackets, then the text (line breaks inside the text are
 * written as " | "). Tracing never throws into the caller: a bad format string or an unwritable file only loses the
 * entry (or its formatting).
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Welvitor.OfficeAddin.Net.Common.LogUtils
{
    /// <summary>
    /// Writes trace entries to the add-in's log file; one instance per process.
    /// </summary>
    public sealed class Tracer
    {
        #region Private members
        private static readonly Tracer instance = new Tracer();
        private static readonly Encoding utf8NoBom = new UTF8Encoding(false);
        /// <summary>
        /// Serializes writes from all threads.
        /// </summary>
        private readonly object sync = new object();
        private readonly string logFilePath;
        #endregion

        #region Constructor
        private Tracer()
        {
            try
            {
                logFilePath = Path.Combine(Path.Combine(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Welvitor"), "Logs"), "WelvitorOfficeAddin.log");
            }
            catch (Exception)
            {
                logFilePath = null;
            }
        }
        #endregion

        #region Public members
        /// <summary>
        /// The tracer of this process.
        /// </summary>
        public static Tracer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Writes one entry. The text is formatted with the arguments only when arguments are given, so a pre-built
        /// text containing braces is written as it is; when formatting fails, the format and the arguments are written
        /// side by side instead.
        /// </summary>
        /// <param name="format">composite format string, or the finished text</param>
        /// <param name="args">format arguments</param>
        public void TraceWL3(string format, params object[] args)
        {
            string text = format ?? string.Empty;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(CultureInfo.InvariantCulture, text, args);
                }
                catch (Exception)
                {
                    text = text + " [" + JoinArguments(args) + "]";
                }
            }
            Write(text);
        }
        #endregion

        #region Internal members
        /// <summary>
        /// Appends one line with time, thread id and text to the log file; errors are swallowed.
        /// </summary>
        internal void Write(string text)
        {
            try
            {
                if (logFilePath == null)
                    return;

                string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                    DateTime.Now, Thread.CurrentThread.ManagedThreadId,
                    (text ?? string.Empty).Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | "), Environment.NewLine);
                lock (sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                    File.AppendAllText(logFilePath, line, utf8NoBom);
                }
            }
            catch (Exception)
            {
                // tracing must never disturb the add-in
            }
        }

        /// <summary>
        /// Comma-separated text of the arguments; "null" for null, the type name when ToString throws.
        /// </summary>
        internal static string JoinArguments(object[] args)
        {
            if (args == null)
                return string.Empty;

            var sb = new StringBuilder();
            for (int i = 0; i < args.Length; i++)
            {
                if (i > 0)
                    sb.Append(", ");
                try
                {
                    sb.Append(args[i] == null ? "null" : Convert.ToString(args[i], CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    sb.Append(args[i].GetType().FullName);
                }
            }
            return sb.ToString();
        }
        #endregion
    }
}
