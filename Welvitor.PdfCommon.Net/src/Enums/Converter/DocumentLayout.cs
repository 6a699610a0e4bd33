/*
 * Names four layout modes with pinned values 0 to 3, so reordering members never changes their
 * integers.
 */
namespace Welvitor.PdfCommon.Net.Enums.Converter
{
	using System.Diagnostics.CodeAnalysis;


	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Members of this enumeration are inner native APIs.")]
	public enum DocumentLayout
	{
		Flowing = 0,
		Continuous = 1,
		Text = 2,
		Exact = 3
	}
}
