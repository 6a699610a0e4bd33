/*
 * Starts a native creator batch when constructed and closes it in Dispose, so a using block pairs
 * the two calls.
 */
using System;

namespace Welvitor.PdfCommon.Net.Api.Creator
{
    public class CreatorBatch : IDisposable
    {
        public CreatorBatch()
        {
            NativeMethods.PDFCreatorStartBatch();
        }

        public void Dispose()
        {
            NativeMethods.PDFCreatorCloseBatch();
        }
    }
}
