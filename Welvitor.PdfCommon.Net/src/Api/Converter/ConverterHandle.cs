/*
 * Frees a native converter handle on release: it detaches the progress callback, then closes the
 * converter, and logs each result.
 */
using System;
using Welvitor.PdfCommon.Net.Enums;

namespace Welvitor.PdfCommon.Net.Api.Converter
{
    public sealed class ConverterHandle : WelvitorHandle
    {
        protected override bool ReleaseHandle()
        {
            EngineState state = NativeMethods.PdfConverterDetachProgressCallback(this.handle);
            SafeInformer.LogVerboseMessage(new ConverterIdentification(), " PdfConverterDetachProgressCallback( {0} ) == {1}", this.handle, state);

            state = NativeMethods.PdfConverterClose(this.handle);
            SafeInformer.LogVerboseMessage(new ConverterIdentification(), " PdfConverterClose( {0} ) == {1}", this.handle, state);
            // Only the close result decides success, so a failed detach on its own still returns
            // true.
            return (EngineState.Success == state);
        }
    }
}
