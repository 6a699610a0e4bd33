/*
 * Holds the single key string for document optimization, PDFC_OPTIONS_OPTIMIZE.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class OptimizationOptions
    {
        public static readonly NativeConstant<string> DocumentOptimization = new NativeConstant<string>("PDFC_OPTIONS_OPTIMIZE");
    };
}
