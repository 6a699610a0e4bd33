/*
 * Three page-range choices pinned to 0 to 2; All is the zero default value.
 */
namespace Welvitor.PdfCommon.Net.Enums.Converter
{
	using System.Diagnostics.CodeAnalysis;


	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Members of this enumeration are inner native APIs.")]
	public enum PageRange
	{
		All = 0,
		Range = 1,
		Prompt = 2
	}
}
