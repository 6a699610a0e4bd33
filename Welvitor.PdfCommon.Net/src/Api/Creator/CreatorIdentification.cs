/*
 * Names the creator module with the fixed string "Creator" for the log calls.
 */
namespace Welvitor.PdfCommon.Net.Api.Creator
{
    public sealed class CreatorIdentification : ModuleIdentification
    {
        public CreatorIdentification()
            : base("Creator")
        {
        }
    }
}
