/*
 * Maps a native creation result onto the managed CreationResult member of the same name, across
 * the seven listed values; any value without a case throws ArgumentOutOfRangeException carrying
 * that value.
 */
using System;
using Welvitor.PdfCommon.Net.Enums.Creator;

namespace Welvitor.PdfCommon.Net.Interfaces.Creator
{
    internal static class NativeEnumExtensions
    {
        internal static CreationResult NativeToManaged(this NativeCreationResult nativeCreationResult)
        {
            switch (nativeCreationResult)
            {
                case NativeCreationResult.None:
                    return CreationResult.None;
                case NativeCreationResult.Canceled:
                    return CreationResult.Canceled;
                case NativeCreationResult.Error:
                    return CreationResult.Error;
                case NativeCreationResult.NothingToPrint:
                    return CreationResult.NothingToPrint;
                case NativeCreationResult.PdfANotCompliant:
                    return CreationResult.PdfANotCompliant;
                case NativeCreationResult.Success:
                    return CreationResult.Success;
                case NativeCreationResult.Timeout:
                    return CreationResult.Timeout;
                // Reached for any value not listed above, including an undefined number cast to
                // the enum; the exception's ActualValue is that value, and the message prints its
                // name, or the bare number when it has none.
                default:
                    throw new ArgumentOutOfRangeException("nativeCreationResult",
                                                          nativeCreationResult,
                                                          string.Format("Could not convert NativeCreationResult.{0} to CreationResult value.",
                                                                        nativeCreationResult));
            }
        }
    }
}
