/*
 * Names the embedded image resources for the ribbon, the classic menus and the context menus. A
 * full manifest name is the assembly name, then one of the path prefixes, then an image file name,
 * e.g. "<assembly>" + ".UIResources.Ribbon." + "create_pdf.png". The prefixes start and end with a
 * dot, so plain joining gives a valid dotted name. The image constants are bare file names and do
 * not choose a folder themselves.
 */
namespace Welvitor.OfficeAddin.Net.UIResources
{
    /// <summary>
    /// class that contains all UI graphic resources used in the project.
    /// </summary>
    public static class BitmapResourceDefs
    {
        /// <summary>
        /// location relative to the root of the addin, used for Context menu resources embedded in the DLL.
        /// </summary>
        public const string ContextMenuResourcesPath = ".UIResources.ContextMenu.";
        /// <summary>
        /// location relative to the root of the addin, used for Ribbon resources embedded in the DLL.
        /// </summary>
        public const string RibbonResourcesPath = ".UIResources.Ribbon.";
        /// <summary>
        /// location relative to the root of the addin, used for Classic resources embedded in the DLL.
        /// </summary>
        public const string ClassicResourcesPath = ".UIResources.Classic.";

        /// <summary>
        /// Main images; each has a counterpart among the context images below that carries the
        /// context_ prefix.
        /// </summary>
        public const string ImageCreatePDFFromEmail = "create_pdf_from_email.png";
        public const string ImageCreatePDFFromFolder = "create_pdf_from_folder.png";
        public const string ImageCreatePDFFromSelectedText = "create_pdf_from_selected_text.png";
        public const string ImageCreatePDFFromAttachments = "create_pdf_from_attachments.png";

        public const string ImageContextCreatePDFFromEmail = "context_create_pdf_from_email.png";
        public const string ImageContextCreatePDFFromAttachments = "context_create_pdf_from_attachments.png";
        public const string ImageContextCreatePDFFromFolder = "context_create_pdf_from_folder.png";
        public const string ImageContextCreatePDFFromText = "context_create_pdf_from_selected_text.png";
        public const string ImageContextSettings = "settings.png";
        /// <summary>
        /// These two, like the settings image, lack the context_ prefix that their constant names
        /// suggest.
        /// </summary>
        public const string ImageContextCreatePDF = "create_pdf.png";
        public const string ImageContextCreateSecurePDF = "create_secure_pdf.png";

        /// <summary>
        /// Bitmap masks, one for each context image above and in the same order, each named by
        /// adding _mask and using .bmp.
        /// </summary>
        public const string ImageContextCreatePDFFromEmailMask = "context_create_pdf_from_email_mask.bmp";
        public const string ImageContextCreatePDFFromAttachmentsMask = "context_create_pdf_from_attachments_mask.bmp";
        public const string ImageContextCreatePDFFromFolderMask = "context_create_pdf_from_folder_mask.bmp";
        public const string ImageContextCreatePDFFromTextMask = "context_create_pdf_from_selected_text_mask.bmp";
        public const string ImageContextSettingsMask = "settings_mask.bmp";
        public const string ImageContextCreatePDFMask = "create_pdf_mask.bmp";
        public const string ImageContextCreateSecurePDFMask = "create_secure_pdf_mask.bmp";
    }
}
