namespace Welvitor.PdfCommon.Net.Interfaces.Creator
{
	using Welvitor.PdfCommon.Net.Api;
	using Welvitor.PdfCommon.Net.Constants.Creator;
	using Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing;
	using Welvitor.PdfCommon.Net.Enums;
	using Welvitor.PdfCommon.Net.Interfaces;


	/// <summary>
	/// Base class for PDFCreator module that contains common implementation for converting Office file formats into PDF.
	/// </summary>
	public abstract class OfficeCreatorBase : CreatorBase, IOfficeSettings
	{
		private NativeVariantBoolean _createBookmarks = NativeVariantBoolean.True;
		private NativeVariantBoolean _detectLinks = NativeVariantBoolean.True;

		protected OfficeCreatorBase(string logFilePath) : base(PrinterOptions.WelvitorPrinterName.Value, identification: new Welvitor.PdfCommon.Net.Api.Creator.CreatorIdentification(), logFilePath: logFilePath)
		{
		}

		protected OfficeCreatorBase(string printerName, ModuleIdentification identification, string logFilePath)
			: base(printerName, identification, logFilePath)
		{
		}

		public NativeVariantBoolean CreateBookmarks
		{
			get
			{
				return this._createBookmarks;
			}
			set
			{
				this._createBookmarks = value;
			}
		}

		public NativeVariantBoolean DetectLinks
		{
			get { return this._detectLinks; }
			set { this._detectLinks = value; }
		}

		/// <summary>
		/// Parameter sent with the creation success event (the add-in passes its culture name).
		/// </summary>
		public string KissmetricParam { get; set; }

		/// <summary>
		/// Sets common Office options.
		/// </summary>
		public void ProvideCommonOfficeOptions()
		{
			this.ProvideOptionToEngine(CommonOptions.CreateBookmarks, this._createBookmarks);
			this.ProvideOptionToEngine(CommonOptions.DetectLinks, this._detectLinks);
		}

		/// <summary>
		/// Sets options into the engine.
		/// </summary>
		public override void ProvideOptionsToEngine()
		{
			base.ProvideOptionsToEngine();
			this.ProvideCommonOfficeOptions();
		}
	} // OfficeCreatorBase class
} // Welvitor.PdfCommon.Net.Interfaces.Creator
