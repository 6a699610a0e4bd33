/*
 * Mirrors the COM VARIANT_BOOL convention, where true is -1 (all bits set) and false is 0.
 */
namespace Welvitor.PdfCommon.Net.Enums
{
	using System.Diagnostics.CodeAnalysis;


	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Members of this enumeration are inner native APIs.")]
	public enum NativeVariantBoolean
	{
		True = -1,
		False = 0
	}
}
