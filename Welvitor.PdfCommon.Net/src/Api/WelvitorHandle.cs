/*
 * Base class for the native handles: passing true to the base marks the handle as owned, so the
 * runtime calls ReleaseHandle, and a value of zero or -1 counts as invalid.
 */
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Welvitor.PdfCommon.Net.Api
{
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    public abstract class WelvitorHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        protected WelvitorHandle()
            : base(true)
        {
        }

        public override string ToString()
        {
            return handle.ToString();
        }
    }
}
