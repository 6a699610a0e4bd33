/*
 * How several converted items (emails, files) are put into PDF files. The index of the Outlook "emails to"
 * drop-down is cast to and from this enum: 0 separate files, 1 one merged file, 2 a portfolio.
 */
namespace Welvitor.OfficeAddin.Net.Common.Enums
{
    /// <summary>
    /// Grouping of several items into PDF output.
    /// </summary>
    public enum GroupingPDF
    {
        #region One PDF per item
        /// <summary>
        /// One PDF file per item.
        /// </summary>
        None = 0,
        /// <summary>Alias of <see cref="None"/>.</summary>
        SeparatePDF = None,
        /// <summary>Alias of <see cref="None"/>.</summary>
        EachEmailSeparetePDF = None,
        /// <summary>Alias of <see cref="None"/>.</summary>
        CreateSeparatePdfFile = None,
        #endregion

        #region One merged PDF
        /// <summary>
        /// One PDF file; each item is appended to it.
        /// </summary>
        AllInOne = 1,
        /// <summary>Alias of <see cref="AllInOne"/>.</summary>
        CreateSinglePdfFile = AllInOne,
        #endregion

        #region Portfolio
        /// <summary>
        /// One PDF portfolio holding a PDF per item.
        /// </summary>
        PDFPortfolio = 2,
        /// <summary>Alias of <see cref="PDFPortfolio"/>.</summary>
        Together = PDFPortfolio,
        /// <summary>Alias of <see cref="PDFPortfolio"/>.</summary>
        PackagePDF = PDFPortfolio,
        /// <summary>Alias of <see cref="PDFPortfolio"/>.</summary>
        CreatePortfolioFile = PDFPortfolio
        #endregion
    }
}
