/*
 * Key strings for font embedding and subsetting, with separate keys for embedding all fonts, no
 * fonts and base fonts.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class FontsOptions
    {
        public static readonly NativeConstant<string> EmbedAllFonts = new NativeConstant<string>("PDFC_OPTIONS_FONTEMBEDALL");
        /// <summary>
        /// FontSubsetPercent holds FONTSUBSETPERSENT and OnEmbedFontsFails below holds
        /// FONTIDEMBEDFALSE, so search by these literals, not by the field names.
        /// </summary>
        public static readonly NativeConstant<string> FontSubsetPercent = new NativeConstant<string>("PDFC_OPTIONS_FONTSUBSETPERSENT");
        public static readonly NativeConstant<string> NotEmbedFonts = new NativeConstant<string>("PDFC_OPTIONS_FONTEMBEDNONE");
        public static readonly NativeConstant<string> OnEmbedFontsFails = new NativeConstant<string>("PDFC_OPTIONS_FONTIDEMBEDFALSE");
        public static readonly NativeConstant<string> SubsetFonts = new NativeConstant<string>("PDFC_OPTIONS_FONTSUBSET");
        public static readonly NativeConstant<string> EmbedBaseFonts = new NativeConstant<string>("PDFC_OPTIONS_FONTEMBEDBASE");
    };
}
