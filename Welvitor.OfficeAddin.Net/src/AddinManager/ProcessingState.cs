/*
 * Outcome codes for a processing step: success, cancel or error.
 */
namespace Welvitor.OfficeAddin.Net.AddinManager
{
    internal enum ProcessingState
    {
        Success = 0,
        Cancel = 1,
        Error = 2
    }
}
