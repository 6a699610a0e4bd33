/*
 * HTML preprocessing key strings for a page footer and a page header, each with an HTML_ prefixed
 * key.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing
{
    public static class HtmlOptions
    {
        public static readonly NativeConstant<string> Footer = new NativeConstant<string>("PDFC_OPTIONS_HTML_FOOTER");
        public static readonly NativeConstant<string> Header = new NativeConstant<string>("PDFC_OPTIONS_HTML_HEADER");
    };
}
