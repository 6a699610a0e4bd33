namespace Welvitor.PdfCommon.Net.Interfaces.Creator
{
    using System;
    using System.Linq;
    using Welvitor.PdfCommon.Net.Constants;
    using Welvitor.PdfCommon.Net.Constants.Creator;
    using Welvitor.PdfCommon.Net.Enums;
    using Welvitor.PdfCommon.Net.Enums.Creator;

    /// <summary>
    /// The implementation of the <see cref="ICommonSettings"/> intended to hold the common data.
    /// </summary>
    public abstract class CommonSettings : ICommonSettings
    {
        #region Private Fields

        private NativeVariantBoolean _attachOriginal;
        private NativeVariantBoolean _centerWindow;
        private CompressionAlgorithm _colorCompression = CompressionAlgorithm.Automatic;
        private JpgQuality _colorJpgQuality = JpgQuality.High;
        private NativeVariantBoolean _colorToGrayscale;
        private string _documentAuthor = string.Empty;
        private OpenPageMode _documentDisplay;
        private EncryptionLevel _documentEncryption;
        private string _documentKeywords = string.Empty;
        private PageLayout _documentLayout = PageLayout.SinglePage;
        private Optimization _documentOptimization = Optimization.Web;
        private string _documentProducer = string.Empty;
        private string _documentSubject = string.Empty;
        private string _documentTitle = string.Empty;
        private PageZoom _documentZoom = PageZoom.FitPage;
        private DpiDownsample _downsampleDpiColor = DpiDownsample.DpiTo600;
        private DpiDownsample _downsampleDpiGrayscale = DpiDownsample.DpiTo600;
        private DpiDownsample _downsampleDpiMonochrome = DpiDownsample.DpiTo600;
        private NativeVariantBoolean _embedAllFonts;
        private uint _fontSubsetPercent = 100;
        private NativeVariantBoolean _fullWindow;
        private CompressionAlgorithm _grayscaleCompression = CompressionAlgorithm.Automatic;
        private JpgQuality _grayscaleJpgQuality = JpgQuality.High;
        private NativeVariantBoolean _grayscaleToMonochrome;
        private NativeVariantBoolean _keepOriginalDpiColor = NativeVariantBoolean.True;
        private NativeVariantBoolean _keepOriginalDpiGrayscale = NativeVariantBoolean.True;
        private NativeVariantBoolean _keepOriginalDpiMonochrome = NativeVariantBoolean.True;
        private CompressionAlgorithm _monochromeCompression = CompressionAlgorithm.Automatic;
        private NativeVariantBoolean _notEmbedFonts = NativeVariantBoolean.True;
        private FontEmbeddingFail _onEmbedFontsFails = FontEmbeddingFail.Cancel;
        private PdfACreationAction _onPdfACreationError;
        private uint _openPageNumber = 1;
        private string _ownerPassword = string.Empty;
        private int _pageSizeId = 1; //standard A4
        private PageOrientation _pagesOrientation;
        private Restrictions _permissionsBits = Restrictions.AllowAllPermissions;
        private NativeVariantBoolean _requireOwnerPassword;
        private NativeVariantBoolean _requireUserPassword;
        private NativeVariantBoolean _subsetFonts;
        private NativeVariantBoolean _embedBaseFonts;
        private SaveAsType _targetType;
        private string _targetPath = string.Empty;
        private string _portfolioTargetPath = string.Empty;
        private string _userPassword = string.Empty;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonSettings"/> class.
        /// </summary>
        public CommonSettings()
        {
            this.TargetFileAction = FileActionType.Overwrite;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether a copy of the original Postscript files is attached to the PDF file as attachments.
        /// </summary>
        public NativeVariantBoolean AttachOriginal
        {
            get { return this._attachOriginal; }
            set { this._attachOriginal = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the window of the document should be positioned in the middle of the screen.
        /// </summary>
        public NativeVariantBoolean CenterWindow
        {
            get { return this._centerWindow; }
            set { this._centerWindow = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="CompressionAlgorithm"/> for color images of a PDF document.
        /// Default is automatic compression selection.
        /// </summary>
        public CompressionAlgorithm ColorCompression
        {
            get { return this._colorCompression; }
            set { this._colorCompression = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="JpgQuality"/> for color images.
        /// </summary>
        public JpgQuality ColorJpgQuality
        {
            get { return this._colorJpgQuality; }
            set { this._colorJpgQuality = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to convert color images into a Grayscale mode. 
        /// This will reduce the file size in cases when the color information is not essential for
        /// the usage of the document. The quality of Gray mode images is usually higher than 
        /// converting color images to a monochrome mode which can be desirable in cases when
        /// the file size is critical. On the other hand, if color imaging is essential then use a 
        /// combination of "Monochrome" and "Grayscale to Monochrome" options for greater deal 
        /// of reduction in the resulting file.
        /// </summary>
        public NativeVariantBoolean ColorToGrayscale
        {
            get { return this._colorToGrayscale; }
            set { this._colorToGrayscale = value; }
        }

        /// <summary>
        /// Gets or sets the name of the person who is the author of the document.
        /// Empty by default.
        /// </summary>
        public string DocumentAuthor
        {
            get { return this._documentAuthor; }
            set { this._documentAuthor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to "Open Document-Level Bookmarks" or "Show Thumbnails".
        /// </summary>
        public OpenPageMode DocumentDisplay
        {
            get { return this._documentDisplay; }
            set { this._documentDisplay = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="EncryptionLevel"/> for the PDF document.
        /// </summary>
        public EncryptionLevel DocumentEncryption
        {
            get { return this._documentEncryption; }
            set { this._documentEncryption = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the keywords that are associated with the document. 
        /// Empty by default.
        /// </summary>
        public string DocumentKeywords
        {
            get { return this._documentKeywords; }
            set { this._documentKeywords = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="PageLayout"/> for the viewing of the the PDF document. The default is "Single Page".
        /// </summary>
        public PageLayout DocumentLayout
        {
            get { return this._documentLayout; }
            set { this._documentLayout = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the type of document watch out for ASCII and Binary files.
        /// </summary>
        public Optimization DocumentOptimization
        {
            get { return this._documentOptimization; }
            set { this._documentOptimization = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the producer of the document. Empty by default.
        /// </summary>
        public string DocumentProducer
        {
            get { return this._documentProducer; }
            set { this._documentProducer = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating an entry that can be used to determine the document 
        /// purpose, business, or any other circumstances, this is the text portion of the "comment" entry.
        /// PD Factory does not support the comment entry of CJK characters.
        /// This is an empty string by default.
        /// </summary>
        public string DocumentSubject
        {
            get { return this._documentSubject; }
            set { this._documentSubject = value; }
        }

        /// <summary>
        /// Gets or sets indicating a title of the actual document. Empty by default.
        /// </summary>
        public string DocumentTitle
        {
            get { return this._documentTitle; }
            set { this._documentTitle = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="PageZoom"/> for the viewing of the the PDF document. The default is "FitPage".
        /// </summary>
        public PageZoom DocumentZoom
        {
            get { return this._documentZoom; }
            set { this._documentZoom = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="DpiDownsample"/> for the color images.
        /// If the “Keep Original Resolution” option is set to FALSE this option will have effect to color images with higher resolution.
        /// Default: 600
        /// </summary>
        public DpiDownsample DownsampleDpiColor
        {
            get { return this._downsampleDpiColor; }
            set { this._downsampleDpiColor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="DpiDownsample"/> for the grayscale images.
        /// If the “Keep Original Resolution” option is set to FALSE this option will have effect to grayscale images with higher resolution.
        /// Default: 600
        /// </summary>
        public DpiDownsample DownsampleDpiGrayscale
        {
            get { return this._downsampleDpiGrayscale; }
            set { this._downsampleDpiGrayscale = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="DpiDownsample"/> for the monochrome images.
        /// If the “Keep Original Resolution” option is set to FALSE this option will have effect to monochrome images with higher resolution.
        /// Default: 600
        /// </summary>
        public DpiDownsample DownsampleDpiMonochrome
        {
            get { return this._downsampleDpiMonochrome; }
            set { this._downsampleDpiMonochrome = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to embedd all fonts. If the option is set to FALSE the "notEmbedFonts" option is applied.
        /// </summary>
        public NativeVariantBoolean EmbedAllFonts
        {
            get { return this._embedAllFonts; }
            set { this._embedAllFonts = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the percent of glyphs in a font to be subset before those font is subset. The value of this option should be a number between 0 and 100.
        /// If the value is 0% the font is not subset.
        /// Does not apply to the embedding of font : NOT(AssuredFont, the 14 base fonts, well known fonts)
        /// </summary>
        public uint FontSubsetPercent
        {
            get { return this._fontSubsetPercent; }
            set { this._fontSubsetPercent = value > 100 ? 100 : value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the opened document fills the whole screen or not.
        /// </summary>
        public NativeVariantBoolean FullWindow
        {
            get { return this._fullWindow; }
            set { this._fullWindow = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="CompressionAlgorithm"/> for Grayscale images of a PDF document.
        /// Default is automatic compression selection.
        /// </summary>
        public CompressionAlgorithm GrayscaleCompression
        {
            get { return this._grayscaleCompression; }
            set { this._grayscaleCompression = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="JpgQuality"/> for gray images.
        /// </summary>
        public JpgQuality GrayscaleJpgQuality
        {
            get { return this._grayscaleJpgQuality; }
            set { this._grayscaleJpgQuality = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to convert Grayscale images into a monohrome mode.
        /// This will reduce the file size in cases when the color information is not essential for
        /// the document. Having in mind that the monochrome images contents of the document will look
        /// black and white which is different from the grayscale images where the image is also black
        /// and white but displayed with grayscales and transparency ratios this is a decision that
        /// needs to be considered very carefully.
        /// </summary>
        public NativeVariantBoolean GrayscaleToMonochrome
        {
            get { return this._grayscaleToMonochrome; }
            set { this._grayscaleToMonochrome = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the original dpi (dots per inch ) of the color images or to use the specified dpi values of the printing device option.
        /// </summary>
        public NativeVariantBoolean KeepOriginalDpiColor
        {
            get { return this._keepOriginalDpiColor; }
            set { this._keepOriginalDpiColor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the original dpi (dots per inch ) of the grayscale images or to use the specified dpi values of the printing device option.
        /// </summary>
        public NativeVariantBoolean KeepOriginalDpiGrayscale
        {
            get { return this._keepOriginalDpiGrayscale; }
            set { this._keepOriginalDpiGrayscale = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the original dpi (dots per inch ) of the monochrome images or to use the specified dpi value of the printing device option.
        /// </summary>
        public NativeVariantBoolean KeepOriginalDpiMonochrome
        {
            get { return this._keepOriginalDpiMonochrome; }
            set { this._keepOriginalDpiMonochrome = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the desired <see cref="CompressionAlgorithm"/> for Monochrome images of a PDF document.
        /// Default is automatic compression selection.
        /// </summary>
        public CompressionAlgorithm MonochromeCompression
        {
            get { return this._monochromeCompression; }
            set { this._monochromeCompression = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to embedd fonts at all. 
        /// The option that minimizes the file size in cases when the rendering of the
        /// document is not crucial on the target machine will be the option set to TRUE
        /// since the fonts will not be embedded at all and will be inherited from the
        /// current font sets active at the target machine.
        /// </summary>
        public NativeVariantBoolean NotEmbedFonts
        {
            get { return this._notEmbedFonts; }
            set { this._notEmbedFonts = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating an action for PD Factory when the font embedding 
        /// fails for some reason. The option affects the embedding of font:
        /// isTrueTypeFont() && !(AssuredFont || font is one of the 14 base fonts || font is well known)
        /// </summary>
        public FontEmbeddingFail OnEmbedFontsFails
        {
            get { return this._onEmbedFontsFails; }
            set { this._onEmbedFontsFails = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the action upon PDF/A creation error.
        /// </summary>
        public PdfACreationAction OnPdfACreationError
        {
            get { return this._onPdfACreationError; }
            set { this._onPdfACreationError = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the page number that is opened when the PDF document is first opened
        /// upon completion of the conversion process. 
        /// </summary>
        public uint OpenPageNumber
        {
            get { return this._openPageNumber; }
            set { this._openPageNumber = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the password of the document's owner. Empty by default.
        /// </summary>
        public string OwnerPassword
        {
            get { return this._ownerPassword; }
            set { this._ownerPassword = value; }
        }

        /// <summary>
        /// Gets or sets the bottom margin in points.
        /// </summary>
        public uint PageMarginBottom
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the left margin in points.
        /// </summary>
        public uint PageMarginLeft
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the right margin in points.
        /// </summary>
        public uint PageMarginRight
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the top page margin in points.
        /// </summary>
        public uint PageMarginTop
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the id of the <see cref="Options.PageSize"/> in the <see cref="IPSOptions.PageSizes"/> collection.
        /// Default is 1 (A4).
        /// </summary>
        public int PageSizeId
        {
            get { return this._pageSizeId; }
            set { this._pageSizeId = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="PageOrientation"/>.
        /// </summary>
        public PageOrientation PagesOrientation
        {
            get { return this._pagesOrientation; }
            set { this._pagesOrientation = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Restrictions"/> bits.
        /// Provide a NOT (Restrictions1 OR Restrictions2 OR ... OR RestrictionsN)
        /// for each restriction that should be switched off.
        /// </summary>
        public Restrictions PermissionsBits
        {
            get { return this._permissionsBits; }
            set { this._permissionsBits = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to required owner password.
        /// </summary>
        public NativeVariantBoolean RequireOwnerPassword
        {
            get { return this._requireOwnerPassword; }
            set { this._requireOwnerPassword = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to required user password.
        /// </summary>
        public NativeVariantBoolean RequireUserPassword
        {
            get { return this._requireUserPassword; }
            set { this._requireUserPassword = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to subset fonts.
        /// </summary>
        public NativeVariantBoolean SubsetFonts
        {
            get { return this._subsetFonts; }
            set { this._subsetFonts = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to embedd the fonts.
        /// </summary>
        public NativeVariantBoolean EmbedBaseFonts
        {
            get { return this._embedBaseFonts; }
            set { this._embedBaseFonts = value; }
        }

        /// <summary>
        /// Gets or sets the path of the output file.
        /// </summary>
        public string TargetPath
        {
            get { return this._targetPath; }
            set { this._targetPath = value; }
        }

        /// <summary>
        /// Gets or sets the path of the portfolio output file.
        /// </summary>
        public string PortfolioTargetPath
        {
            get { return this._portfolioTargetPath; }
            set { this._portfolioTargetPath = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="SaveAsType"/> for the destination file.
        /// </summary>
        public SaveAsType TargetType
        {
            get { return this._targetType; }
            set { this._targetType = value; }
        }

        /// <summary>
        /// Gets or sets the action to take should the specified file already exist.
        /// </summary>
        public FileActionType TargetFileAction
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether to provide a PDF file with tags.
        /// </summary>
        public NativeVariantBoolean TaggedPDF
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the password of the user that opens the document.
        /// </summary>
        public string UserPassword
        {
            get { return this._userPassword; }
            set { this._userPassword = value; }
        }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Provides the Creator API with a single option and a single value.
        /// </summary>
        /// <param name="name">A reference to an option hosted by the Creator API.</param>
        /// <param name="value">A value for the above option.</param>
        public void ProvideOptionToEngine(NativeConstant<string> name, Object value)
        {
            this.SetOption(name, value);
        }

        /// <summary>
        /// Provides the Creator API with all of the common options and their values as defined in the object of this class.
        /// </summary>
        public virtual void ProvideOptionsToEngine()
        {
            this.ProvideCommonOptions();
            this.ProvideColorImageOptions();
            this.ProvideDocumentInformationOptions();
            this.ProvideFontsOptions();
            this.ProvideGrayImageOptions();
            this.ProvideMonochromeImageOptions();
            this.ProvideOptimizationOptions();
            this.ProvidePageOptions();
            this.ProvidePdfAOptions();
            this.ProvideSecurityOptions();
            this.ProvideViewerOptions();
        }

        /// <summary>
        /// Provides the Creator API with color image options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideColorImageOptions()
        {
            this.ProvideOptionToEngine(ColorImageOptions.ColorCompression, this.ColorCompression);
            this.ProvideOptionToEngine(ColorImageOptions.ColorJpgQuality, this.ColorJpgQuality);
            this.ProvideOptionToEngine(ColorImageOptions.ColorToGrayscale, this.ColorToGrayscale);
            this.ProvideOptionToEngine(ColorImageOptions.DownsampleDpiColor, this.DownsampleDpiColor);
            this.ProvideOptionToEngine(ColorImageOptions.KeepOriginalDpiColor, this.KeepOriginalDpiColor);
        }

        /// <summary>
        /// Provides the Creator API with common options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideCommonOptions()
        {
            this.ProvideOptionToEngine(Options.FileName, this.TargetPath);
            this.ProvideOptionToEngine(Options.PortfolioFileName, this.PortfolioTargetPath);
            this.ProvideOptionToEngine(Options.SaveAs, this.TargetType);
            this.ProvideOptionToEngine(Options.FileAction, this.TargetFileAction);
            this.ProvideOptionToEngine(Options.AttachOriginal, this.AttachOriginal);
            this.ProvideOptionToEngine(Options.CreateTags, this.TaggedPDF);
        }

        /// <summary>
        /// Provides the Creator API with document information options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideDocumentInformationOptions()
        {
            this.ProvideOptionToEngine(DocumentInformationOptions.DocumentTitle, this.DocumentTitle);
            this.ProvideOptionToEngine(DocumentInformationOptions.DocumentSubject, this.DocumentSubject);
            this.ProvideOptionToEngine(DocumentInformationOptions.DocumentProducer, this.DocumentProducer);
            this.ProvideOptionToEngine(DocumentInformationOptions.DocumentKeywords, this.DocumentKeywords);
            this.ProvideOptionToEngine(DocumentInformationOptions.DocumentAuthor, this.DocumentAuthor);
        }

        /// <summary>
        /// Provides the Creator API with font options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideFontsOptions()
        {
            this.ProvideOptionToEngine(FontsOptions.EmbedAllFonts, this.EmbedAllFonts);
            this.ProvideOptionToEngine(FontsOptions.FontSubsetPercent, this.FontSubsetPercent);
            this.ProvideOptionToEngine(FontsOptions.NotEmbedFonts, this.NotEmbedFonts);
            this.ProvideOptionToEngine(FontsOptions.OnEmbedFontsFails, this.OnEmbedFontsFails);
            this.ProvideOptionToEngine(FontsOptions.SubsetFonts, this.SubsetFonts);
            this.ProvideOptionToEngine(FontsOptions.EmbedBaseFonts, this.EmbedBaseFonts);
        }

        /// <summary>
        /// Provides the Creator API with grayscale image options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideGrayImageOptions()
        {
            this.ProvideOptionToEngine(GrayImageOptions.DownsampleDpiGrayscale, this.DownsampleDpiGrayscale);
            this.ProvideOptionToEngine(GrayImageOptions.GrayscaleCompression, this.GrayscaleCompression);
            this.ProvideOptionToEngine(GrayImageOptions.GrayscaleJpgQuality, this.GrayscaleJpgQuality);
            this.ProvideOptionToEngine(GrayImageOptions.GrayscaleToMonochrome, this.GrayscaleToMonochrome);
            this.ProvideOptionToEngine(GrayImageOptions.KeepOriginalDpiGrayscale, this.KeepOriginalDpiGrayscale);
        }

        /// <summary>
        /// Provides the Creator API with monochrome image options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideMonochromeImageOptions()
        {
            this.ProvideOptionToEngine(MonochromeImageOptions.MonochromeCompression, this.MonochromeCompression);
            this.ProvideOptionToEngine(MonochromeImageOptions.KeepOriginalDpiMonochrome, this.KeepOriginalDpiMonochrome);
            this.ProvideOptionToEngine(MonochromeImageOptions.DownsampleDpiMonochrome, this.DownsampleDpiMonochrome);
        }

        /// <summary>
        /// Provides the Creator API with optimization options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideOptimizationOptions()
        {
            this.ProvideOptionToEngine(OptimizationOptions.DocumentOptimization, this.DocumentOptimization);
        }

        /// <summary>
        /// Provides the Creator API with page layout options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvidePageOptions()
        {
            this.ProvideOptionToEngine(PageOptions.PagesOrientation, this.PagesOrientation);
            this.ProvideOptionToEngine(PageOptions.PageSizeId, this.PageSizeId);

            this.ProvideOptionToEngine(PageOptions.PageMarginTop, this.PageMarginTop);
            this.ProvideOptionToEngine(PageOptions.PageMarginRight, this.PageMarginRight);
            this.ProvideOptionToEngine(PageOptions.PageMarginLeft, this.PageMarginLeft);
            this.ProvideOptionToEngine(PageOptions.PageMarginBottom, this.PageMarginBottom);
        }

        /// <summary>
        /// Provides the Creator API with PDF/A options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvidePdfAOptions()
        {
            this.ProvideOptionToEngine(PdfAOptions.OnPdfACreationError, this.OnPdfACreationError);
        }

        /// <summary>
        /// Provides the Creator API with security options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideSecurityOptions()
        {
            this.ProvideOptionToEngine(SecurityOptions.UserPassword, this._userPassword);
            this.ProvideOptionToEngine(SecurityOptions.OwnerPassword, this.OwnerPassword);
            this.ProvideOptionToEngine(SecurityOptions.RequireUserPassword, this._requireUserPassword);
            this.ProvideOptionToEngine(SecurityOptions.RequireOwnerPassword, this._requireOwnerPassword);
            this.ProvideOptionToEngine(SecurityOptions.PermissionsBits, this._permissionsBits);
            this.ProvideOptionToEngine(SecurityOptions.DocumentEncryption, this.DocumentEncryption);
        }

        /// <summary>
        /// Provides the Creator API with viewer options and their values as defined in the object of this class.
        /// </summary>
        protected void ProvideViewerOptions()
        {
            this.ProvideOptionToEngine(ViewerOptions.OpenPageNumber, this._openPageNumber);
            this.ProvideOptionToEngine(ViewerOptions.FullWindow, this._fullWindow);
            this.ProvideOptionToEngine(ViewerOptions.DocumentZoom, this._documentZoom);
            this.ProvideOptionToEngine(ViewerOptions.DocumentLayout, this._documentLayout);
            this.ProvideOptionToEngine(ViewerOptions.DocumentDisplay, this._documentDisplay);
            this.ProvideOptionToEngine(ViewerOptions.CenterWindow, this._centerWindow);
        }

        #endregion Methods

        #region Abstract Methods

        /// <summary>
        /// When implemented in a derived class, provides the Creator API with a single option and a single value.
        /// </summary>
        /// <param name="name">A reference to an option hosted by the Creator API.</param>
        /// <param name="value">A value for the above option.</param>
        /// <returns>An <see cref="EngineState"/></returns>
        public abstract EngineState SetOption(NativeConstant<string> name, Object value);

        /// <summary>
        /// When implemented in a derived class, loads the .ini file specified by the parameter.
        /// </summary>
        /// <param name="fileName">The name of the file to load.</param>
        /// <returns>An <see cref="EngineState"/></returns>
        public abstract EngineState PDFCreatorLoadOptionFile(string fileName);

        #endregion Abstract Methods
    }
}
