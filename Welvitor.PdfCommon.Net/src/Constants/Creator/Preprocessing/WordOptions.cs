/*
 * Word preprocessing key strings for nine bookmark levels, one field per level, where the digit in
 * each field name matches the digit in its key.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing
{
    public static class WordOptions
    {
        /// <summary>
        /// There is no array or index lookup, so code that handles a level number must pick the
        /// field itself, for example level 1 maps to BOOKMARK_LEVEL1 and level 9 to
        /// BOOKMARK_LEVEL9.
        /// </summary>
        public static readonly NativeConstant<string> BookmarkLevel1 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL1");
        public static readonly NativeConstant<string> BookmarkLevel2 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL2");
        public static readonly NativeConstant<string> BookmarkLevel3 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL3");
        public static readonly NativeConstant<string> BookmarkLevel4 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL4");
        public static readonly NativeConstant<string> BookmarkLevel5 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL5");
        public static readonly NativeConstant<string> BookmarkLevel6 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL6");
        public static readonly NativeConstant<string> BookmarkLevel7 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL7");
        public static readonly NativeConstant<string> BookmarkLevel8 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL8");
        public static readonly NativeConstant<string> BookmarkLevel9 = new NativeConstant<string>("PDFC_OPTIONS_BOOKMARK_LEVEL9");
    };
}
