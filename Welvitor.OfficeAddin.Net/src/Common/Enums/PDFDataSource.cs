/*
 * What a "Create PDF" run converts. The hosts name the same few sources differently, so the enum has one value per
 * source and aliases with the same value for each host's name of it. The values are distinct bits, so sources can
 * be combined and tested with '&' (context menus); no switch lists two names of one value.
 */
namespace Welvitor.OfficeAddin.Net.Common.Enums
{
    /// <summary>
    /// Source of the PDF creation.
    /// </summary>
    public enum PDFDataSource
    {
        #region The active document or item
        /// <summary>
        /// The active document, workbook or presentation; in Outlook the current email.
        /// </summary>
        ActiveDocument = 1,
        /// <summary>Alias of <see cref="ActiveDocument"/>: the selected or opened email.</summary>
        Email = ActiveDocument,
        /// <summary>Alias of <see cref="ActiveDocument"/> (classic inspector button).</summary>
        CurrentEmail = ActiveDocument,
        /// <summary>Alias of <see cref="ActiveDocument"/> (Word).</summary>
        OpenedWordDocuments = ActiveDocument,
        /// <summary>Alias of <see cref="ActiveDocument"/> (email opened in Word as editor).</summary>
        OpenedOutlookEmail = ActiveDocument,
        /// <summary>Alias of <see cref="ActiveDocument"/> (PowerPoint).</summary>
        PowerPointSlides = ActiveDocument,
        /// <summary>Alias of <see cref="ActiveDocument"/>: the default at start-up.</summary>
        OriginalFile = ActiveDocument,
        #endregion

        #region Attachments
        /// <summary>
        /// The attachments of the selected or opened emails.
        /// </summary>
        Attachments = 2,
        /// <summary>Alias of <see cref="Attachments"/>.</summary>
        AttachmentsInEmails = Attachments,
        /// <summary>Alias of <see cref="Attachments"/> (classic inspector button).</summary>
        CurrentAttachments = Attachments,
        /// <summary>Alias of <see cref="Attachments"/>.</summary>
        OpenedOutlookEmailAttachments = Attachments,
        /// <summary>Alias of <see cref="Attachments"/>.</summary>
        AttachedMessages = Attachments,
        /// <summary>Alias of <see cref="Attachments"/>.</summary>
        PowerPointNotes = Attachments,
        #endregion

        #region Folder
        /// <summary>
        /// The selected mail folder.
        /// </summary>
        SelectedFolder = 4,
        /// <summary>Alias of <see cref="SelectedFolder"/>.</summary>
        Folder = SelectedFolder,
        /// <summary>Alias of <see cref="SelectedFolder"/> (classic explorer button).</summary>
        CurrentFolder = SelectedFolder,
        /// <summary>Alias of <see cref="SelectedFolder"/>.</summary>
        OutlookSelectedFolder = SelectedFolder,
        /// <summary>Alias of <see cref="SelectedFolder"/>.</summary>
        EmailFolder = SelectedFolder,
        #endregion

        #region Selected text
        /// <summary>
        /// The text selected in the document or email.
        /// </summary>
        SelectedText = 8,
        /// <summary>Alias of <see cref="SelectedText"/>.</summary>
        Text = SelectedText,
        /// <summary>Alias of <see cref="SelectedText"/>.</summary>
        TextSelection = SelectedText,
        /// <summary>Alias of <see cref="SelectedText"/>.</summary>
        TextSelected = SelectedText,
        /// <summary>Alias of <see cref="SelectedText"/>.</summary>
        WordTextSelection = SelectedText,
        #endregion

        #region Attachment selection
        /// <summary>
        /// The attachments selected in the reading pane or inspector.
        /// </summary>
        AttachmentsSelection = 16,
        /// <summary>Alias of <see cref="AttachmentsSelection"/>.</summary>
        AttachmentSelection = AttachmentsSelection,
        #endregion

        /// <summary>
        /// A marked object (ribbon image "default" case); its own bit.
        /// </summary>
        MarkedObject = 32
    }
}
