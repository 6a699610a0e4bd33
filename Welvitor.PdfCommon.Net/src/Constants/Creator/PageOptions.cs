/*
 * Key strings for page setup: four margin keys, a page size id and the orientation.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class PageOptions
    {
        /// <summary>
        /// The margins are four independent keys, one for each edge, while the page size is chosen
        /// by an id key rather than by width and height keys.
        /// </summary>
        public static readonly NativeConstant<string> PageMarginBottom = new NativeConstant<string>("PDFC_OPTIONS_PAGEMARGINBOTTOM");
        public static readonly NativeConstant<string> PageMarginLeft = new NativeConstant<string>("PDFC_OPTIONS_PAGEMARGINLEFT");
        public static readonly NativeConstant<string> PageMarginRight = new NativeConstant<string>("PDFC_OPTIONS_PAGEMARGINRIGHT");
        public static readonly NativeConstant<string> PageMarginTop = new NativeConstant<string>("PDFC_OPTIONS_PAGEMARGINTOP");
        public static readonly NativeConstant<string> PageSizeId = new NativeConstant<string>("PDFC_OPTIONS_PAGESIZE");
        public static readonly NativeConstant<string> PagesOrientation = new NativeConstant<string>("PDFC_OPTIONS_PAGEORIENTATION");
    };
}
