namespace Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing
{
    enum BookmarkLevelType 
    {
        Default = 0,
        String = 1,
        Int = 2
    }

    /// <summary>
    /// Built-in Word heading styles that a bookmark level can name.
    /// </summary>
    public enum DefaultHeadingsId
    {
        Heading1 = 1,
        Heading2 = 2,
        Heading3 = 3,
        Heading4 = 4,
        Heading5 = 5,
        Heading6 = 6,
        Heading7 = 7,
        Heading8 = 8,
        Heading9 = 9
    }

    /// <summary>
    /// Specifies either all sheets or only one of them (in printing order) is printed to the current PDF file. 
    /// </summary>
    public enum SheetsLayout
    {
        /// <summary>
        /// Only one active sheet will be printed to PDF. The active sheet is the sheet your cursor is in when running the converter.
        /// </summary>
        ActiveSheet = 0,
        /// <summary>
        /// All sheets in the spreadsheet will be printed to PDF.
        /// </summary>
        All = 1,
        /// <summary>
        /// All selected sheets will be printed to PDF. 
        /// </summary>
        Selection = 2,
    }

    /// <summary>
    /// Specifies what slides in presentation format will be printed in PDF document.
    /// </summary>
    public enum SlidesLayout
    {
        /// <summary>
        /// One slide per one page in PDF. Page size = slide size.
        /// </summary>
        SingleSlides = 0,
        /// <summary>
        /// Two slides on one page in PDF. Page size = slide size * 2.
        /// </summary>
        TwoSlidesHandout = 1,
        /// <summary>
        /// Six slides on one page in PDF. Page size = slide size * 6.
        /// </summary>
        SixSlidesHandout = 2,
        /// <summary>
        /// One slide and corresponding note on one page in PDF. Page size = max (slide size, note size).
        /// </summary>
        Notes = 3
    }
}
