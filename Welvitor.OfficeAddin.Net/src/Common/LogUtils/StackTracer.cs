/*
 * Scope tracer: writes an "Enter" entry with the arguments when created and a "Leave" entry with the elapsed time
 * when disposed, so a using block around a call shows exactly that call in the trace file. Without a name the
 * calling method's name is used.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Welvitor.OfficeAddin.Net.Common.LogUtils
{
    /// <summary>
    /// Traces entry into and exit from a scope.
    /// </summary>
    public sealed class StackTracer : IDisposable
    {
        #region Private members
        private readonly string name;
        private readonly Stopwatch stopwatch;
        private bool disposed;
        #endregion

        #region Constructor
        /// <summary>
        /// Traces the entry into the scope.
        /// </summary>
        /// <param name="name">name of the scope, e.g. "Class.Method"; null = the calling method</param>
        /// <param name="args">arguments written with the entry</param>
        public StackTracer(string name = null, params object[] args)
        {
            this.name = name ?? CallerName();
            Tracer.Instance.Write("Enter " + this.name + "(" + Tracer.JoinArguments(args) + ")");
            stopwatch = Stopwatch.StartNew();
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Traces the exit from the scope, once.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Tracer.Instance.Write(string.Format(CultureInfo.InvariantCulture, "Leave {0} ({1} ms)", name, stopwatch.ElapsedMilliseconds));
        }
        #endregion

        #region Private methods
        /// <summary>
        /// "Type.Method" of the method that created this tracer.
        /// </summary>
        private static string CallerName()
        {
            try
            {
                var method = new StackFrame(2, false).GetMethod();
                return method == null ? "?" : (method.DeclaringType != null ? method.DeclaringType.Name + "." : "") + method.Name;
            }
            catch (Exception)
            {
                return "?";
            }
        }
        #endregion
    }
}
