/*
 * Excel preprocessing key strings: PrintingView holds the EXCEL_PRINT_SHEETS key and OptimizePages
 * holds EXCEL_OPTIMIZE_PAGES.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing
{
    public static class ExcelOptions
    {
        public static readonly NativeConstant<string> OptimizePages = new NativeConstant<string>("PDFC_OPTIONS_EXCEL_OPTIMIZE_PAGES");
        public static readonly NativeConstant<string> PrintingView = new NativeConstant<string>("PDFC_OPTIONS_EXCEL_PRINT_SHEETS");
    };
}
