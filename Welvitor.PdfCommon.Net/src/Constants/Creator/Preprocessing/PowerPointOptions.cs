/*
 * PowerPoint preprocessing key strings for slide layout and slide framing; DocumentLayout here is
 * a different key from the viewer and converter fields of the same name.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing
{
    public static class PowerPointOptions
    {
        public static readonly NativeConstant<string> DocumentLayout = new NativeConstant<string>("PDFC_OPTIONS_PPT_LAYOUT");
        public static readonly NativeConstant<string> FrameSlides = new NativeConstant<string>("PDFC_OPTIONS_PPT_FRAMESLIDES");
    };
}
