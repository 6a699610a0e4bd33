/*
 * General creator key strings: attaching the source file, the output and portfolio file names,
 * save-as, file action and tag creation, each read through Value.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class Options
    {
        public static readonly NativeConstant<string> AttachOriginal = new NativeConstant<string>("PDFC_OPTIONS_ATTACHORIGINALFILE");
        public static readonly NativeConstant<string> FileName = new NativeConstant<string>("PDFC_OPTIONS_FILENAME");
        /// <summary>
        /// PortfolioFileName is a separate key from FileName above.
        /// </summary>
        public static readonly NativeConstant<string> PortfolioFileName = new NativeConstant<string>("PDFC_OPTIONS_PORTFOLIO_FILENAME");
        public static readonly NativeConstant<string> SaveAs = new NativeConstant<string>("PDFC_OPTIONS_SAVEAS");
        public static readonly NativeConstant<string> FileAction = new NativeConstant<string>("PDFC_OPTIONS_FILE_ACTION");
        public static readonly NativeConstant<string> CreateTags = new NativeConstant<string>("PDFC_OPTIONS_CREATE_TAGS");
    };
}
