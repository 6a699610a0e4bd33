/*
 * The type name of a COM object, as Office names its interfaces ("_Document", "_Inspector", ...): for a COM object
 * the name of its IDispatch type information; for a managed object the name .NET gives the class interface of a
 * COM-visible class, "_" + class name (the Office stand-ins are named after the coclasses they play).
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Wrappers.ComUtils
{
    /// <summary>
    /// COM helpers.
    /// </summary>
    public static class ComHelper
    {
        /// <summary>
        /// IDispatch, down to GetTypeInfo (the vtable order matters, the later methods are not needed).
        /// </summary>
        [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDispatch
        {
            [PreserveSig]
            int GetTypeInfoCount(out int count);

            [PreserveSig]
            int GetTypeInfo(int index, int lcid, out ITypeInfo typeInfo);
        }

        /// <summary>
        /// Type name of the object's interface.
        /// </summary>
        /// <returns>the name, e.g. "_Document"; "" for null or when it cannot be found</returns>
        public static string GetTypeName(object comObject)
        {
            if (comObject == null)
                return string.Empty;
            if (!Marshal.IsComObject(comObject))
                return "_" + comObject.GetType().Name;

            try
            {
                var dispatch = comObject as IDispatch;
                ITypeInfo typeInfo;
                if (dispatch == null || dispatch.GetTypeInfo(0, 0, out typeInfo) != 0 || typeInfo == null)
                    return string.Empty;
                try
                {
                    return Marshal.GetTypeInfoName(typeInfo) ?? string.Empty;
                }
                finally
                {
                    Marshal.ReleaseComObject(typeInfo);
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                return string.Empty;
            }
        }
    }
}
