/*
 * Holds a fixed printer name string rather than an option key, wrapped in the same way as the
 * keys.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class PrinterOptions
    {
        public static readonly NativeConstant<string> WelvitorPrinterName = new NativeConstant<string>("Welvitor PDF Creator (Pro 10)");
    };
}
