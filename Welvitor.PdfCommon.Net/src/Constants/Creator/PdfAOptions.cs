/*
 * Holds one key string, OnPdfACreationError, which maps to PDFA_NOTCOMPLIAN.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class PdfAOptions
    {
        public static readonly NativeConstant<string> OnPdfACreationError = new NativeConstant<string>("PDFC_OPTIONS_PDFA_NOTCOMPLIAN");
    };
}
