/*
 * Scope for a NetOffice wrapper: disposing the scope disposes the wrapper (releasing the COM object behind it).
 * Objects that are no NetOffice wrapper, and null, are left alone. Whatever is needed from the wrapper (items of a
 * collection, for example) must be copied out before the scope ends.
 */
using System;
using NetOffice;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Wrappers.ComUtils
{
    /// <summary>
    /// Disposes a NetOffice wrapper at the end of a using block.
    /// </summary>
    /// <typeparam name="T">wrapper type (or object)</typeparam>
    public sealed class AutoReleaseNetOffice<T> : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Holds the wrapper until disposal.
        /// </summary>
        public AutoReleaseNetOffice(T obj)
        {
            NetOfficeObject = obj;
        }

        /// <summary>
        /// The wrapped object.
        /// </summary>
        public T NetOfficeObject { get; private set; }

        /// <summary>
        /// Disposes the wrapper, once, when it is a NetOffice object.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;

            var comObject = NetOfficeObject as ICOMObject;
            if (comObject == null)
                return;
            try
            {
                comObject.Dispose();
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }
        }
    }
}
