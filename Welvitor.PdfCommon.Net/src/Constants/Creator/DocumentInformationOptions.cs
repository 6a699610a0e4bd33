/*
 * Key strings for the document metadata fields: author, keywords, producer, subject and title.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class DocumentInformationOptions
    {
        /// <summary>
        /// The key text and the field name differ here, so copy the literal rather than the field
        /// name when matching keys elsewhere.
        /// </summary>
        public static readonly NativeConstant<string> DocumentAuthor = new NativeConstant<string>("PDFC_OPTIONS_AUTOR");
        public static readonly NativeConstant<string> DocumentKeywords = new NativeConstant<string>("PDFC_OPTIONS_KEYWORDS");
        public static readonly NativeConstant<string> DocumentProducer = new NativeConstant<string>("PDFC_OPTIONS_PRODUCER");
        public static readonly NativeConstant<string> DocumentSubject = new NativeConstant<string>("PDFC_OPTIONS_SUBJECT");
        public static readonly NativeConstant<string> DocumentTitle = new NativeConstant<string>("PDFC_OPTIONS_TITLE");
    };
}
