/*
 * Three viewer-launch choices pinned to 0, 1 and 2; an uninitialized field reads as No.
 */
namespace Welvitor.PdfCommon.Net.Enums.Converter
{
	using System.Diagnostics.CodeAnalysis;


	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Members of this enumeration are inner native APIs.")]
	public enum LaunchViewer
	{
		No = 0,
		Yes = 1,
		Multiple = 2
	}
}
