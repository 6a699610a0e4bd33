/*
 * Four image-handling choices pinned to 0 to 3; RemoveImage is value 0, so
 * default(ImagesProcessing) yields it.
 */
namespace Welvitor.PdfCommon.Net.Enums.Converter
{
	using System.Diagnostics.CodeAnalysis;


	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Members of this enumeration are inner native APIs.")]
	public enum ImagesProcessing
	{
		RemoveImage = 0,
		AnchoringAuto = 1,
		AnchoringParagraph = 2,
		AnchoringPage = 3
	}
}
