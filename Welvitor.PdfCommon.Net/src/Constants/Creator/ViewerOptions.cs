/*
 * Key strings for how a viewer opens the document: window centering, full-window mode, the opening
 * display, page layout, zoom and a start page number.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class ViewerOptions
    {
        public static readonly NativeConstant<string> CenterWindow = new NativeConstant<string>("PDFC_OPTIONS_CENTERWINDOW");
        /// <summary>
        /// DocumentDisplay holds OPENPAGE while OpenPageNumber below holds OPEN_PAGE_NUMBER, and
        /// the two are distinct keys.
        /// </summary>
        public static readonly NativeConstant<string> DocumentDisplay = new NativeConstant<string>("PDFC_OPTIONS_OPENPAGE");
        public static readonly NativeConstant<string> DocumentLayout = new NativeConstant<string>("PDFC_OPTIONS_PAGELAYOT");
        public static readonly NativeConstant<string> DocumentZoom = new NativeConstant<string>("PDFC_OPTIONS_ZOOM");
        public static readonly NativeConstant<string> FullWindow = new NativeConstant<string>("PDFC_OPTIONS_FULLWINDOW");
        public static readonly NativeConstant<string> OpenPageNumber = new NativeConstant<string>("PDFC_OPTIONS_OPEN_PAGE_NUMBER");
    };
}
