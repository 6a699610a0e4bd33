/*
 * Holds the key strings for converter options, most of them paths under //ToolOptions grouped by
 * section: FilterOptions, OCROptions, ProgramOptions and HidedSection. Several field names differ
 * from the last segment of their path, so search by the string when tracing a key.
 */
using System;

namespace Welvitor.PdfCommon.Net.Constants.Converter
{
    public static class Options
    {
        public static readonly NativeConstant<string> CharacterSpacing = new NativeConstant<string>("//ToolOptions/FilterOptions/CharSpacing");
        public static readonly NativeConstant<string> DetectTables = new NativeConstant<string>("//ToolOptions/FilterOptions/DetectTables");
        /// <summary>
        /// DocumentLayout maps to FormatingMode; Creator classes also have DocumentLayout fields
        /// with different keys, so always qualify it by class.
        /// </summary>
        public static readonly NativeConstant<string> DocumentLayout = new NativeConstant<string>("//ToolOptions/FilterOptions/FormatingMode");
        public static readonly NativeConstant<string> EndPage = new NativeConstant<string>("//ToolOptions/FilterOptions/EndPage");
        public static readonly NativeConstant<string> HeadersAndFooters = new NativeConstant<string>("//ToolOptions/FilterOptions/HeadersAndFooters");
        /// <summary>
        /// The field and key differ here: ImagesAnchoring points to the ImagesProcessing node.
        /// </summary>
        public static readonly NativeConstant<string> ImagesAnchoring = new NativeConstant<string>("//ToolOptions/FilterOptions/ImagesProcessing");
        public static readonly NativeConstant<string> LanguageOcr = new NativeConstant<string>("//ToolOptions/OCROptions/OCRLang");
        public static readonly NativeConstant<string> LaunchViewer = new NativeConstant<string>("//ToolOptions/ProgramOptions/LaunchViewer");
        public static readonly NativeConstant<string> OutputFormat = new NativeConstant<string>("//ToolOptions/ProgramOptions/TargetFormat");
        public static readonly NativeConstant<string> OutputPath = new NativeConstant<string>("//ToolOptions/ProgramOptions/TargetPath");
        public static readonly NativeConstant<string> PageAutorotation = new NativeConstant<string>("//ToolOptions/FilterOptions/PageAutoRotation");
        /// <summary>
        /// Password and PromptForPassword are separate FilterOptions keys, Pwd and PromptForPwd.
        /// </summary>
        public static readonly NativeConstant<string> Password = new NativeConstant<string>("//ToolOptions/FilterOptions/Pwd");
        /// <summary>
        /// ProgressAppearance points to the CloseProgressDlg node under ProgramOptions.
        /// </summary>
        public static readonly NativeConstant<string> ProgressAppearance = new NativeConstant<string>("//ToolOptions/ProgramOptions/CloseProgressDlg");
        public static readonly NativeConstant<string> PromptForPages = new NativeConstant<string>("//ToolOptions/FilterOptions/PromptForPages");
        public static readonly NativeConstant<string> PromptForPassword = new NativeConstant<string>("//ToolOptions/FilterOptions/PromptForPwd");
        public static readonly NativeConstant<string> RemoveSpoolFile = new NativeConstant<string>("//ToolOptions/HidedSection/RemoveSpoolFile");
        public static readonly NativeConstant<string> ReplaceAction = new NativeConstant<string>("//ToolOptions/ProgramOptions/ReplaceAction");
        /// <summary>
        /// Unlike its neighbours, SameAsSource holds a bracketed token rather than a //ToolOptions
        /// path.
        /// </summary>
        public static readonly NativeConstant<string> SameAsSource = new NativeConstant<string>("<SourceFolder>");
        /// <summary>
        /// StartPage pairs with EndPage above, and both sit under FilterOptions.
        /// </summary>
        public static readonly NativeConstant<string> StartPage = new NativeConstant<string>("//ToolOptions/FilterOptions/StartPage");
        public static readonly NativeConstant<string> UseOcrForNse = new NativeConstant<string>("//ToolOptions/OCROptions/UseOCRforNSE");
        public static readonly NativeConstant<string> UseTextRecovery = new NativeConstant<string>("//ToolOptions/OCROptions/UseTextRecovery");
        /// <summary>
        /// CMapDirKey holds a bare word that lies outside the //ToolOptions tree.
        /// </summary>
        public static readonly NativeConstant<string> CMapDirKey = new NativeConstant<string>("cmapdata");

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Hidden option, for future use.")]
        private static readonly NativeConstant<string> _useOcr = new NativeConstant<string>("//ToolOptions/OCROptions/UseOCR");
    };
}
