/*
 * Owns a native print provider handle: it can attach a progress callback and, on release, clears
 * that callback before closing the provider.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using Welvitor.PdfCommon.Net.Enums;

namespace Welvitor.PdfCommon.Net.Api.Creator
{
    public sealed class CreatorHandle : WelvitorHandle
    {
        [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
        public EngineState AttachCallback(Progress progress)
        {
            EngineState result;
            // The IsInvalid check throws before any native call, so a handle that is zero or -1
            // never reaches the callback setter.
            if (!IsInvalid)
            {
                result = CreatorAccessors.SetProgressCallback(new CreatorIdentification(), handle, progress);
                SafeInformer.LogVerboseMessage(new CreatorIdentification(), " PDFCreatorSetProgressCallback( {0} ) == {1}", handle, result);
            }
            else
            {
                throw new InvalidOperationException("Safe handle is invalid.");
            }

            return result;
        }

        protected override bool ReleaseHandle()
        {
            // Passing null clears the callback before the close, using the raw handle field
            // because this SafeHandle is already being released; if this call throws, the close
            // below never runs.
            EngineState state = CreatorAccessors.SetProgressCallback(new CreatorIdentification(), handle, null);
            SafeInformer.LogVerboseMessage(new CreatorIdentification(), " PDFCreatorSetProgressCallback( {0} ) == {1}", handle, state);

            state = CreatorAccessors.Close(new CreatorIdentification(), handle);
            SafeInformer.LogVerboseMessage(new CreatorIdentification(), " PDFCreatorClosePrintProvider( {0} ) == {1}", handle, state);

            return (EngineState.Success == state);
        }
    }
}
