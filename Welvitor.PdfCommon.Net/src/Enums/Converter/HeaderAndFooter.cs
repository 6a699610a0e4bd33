/*
 * Three header and footer handling choices pinned to 0, 1 and 2; Detect is the zero default.
 */
namespace Welvitor.PdfCommon.Net.Enums.Converter
{
	using System.Diagnostics.CodeAnalysis;


	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Members of this enumeration are inner native APIs.")]
	public enum HeaderAndFooter
	{
		Detect = 0,
		DoNotDetect = 1,
		DetectAndRemove = 2
	}
}
