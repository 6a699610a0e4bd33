/*
 * Creates PDFs from Excel workbooks on top of OfficeCreatorBase: the engine is made either from a
 * file name or from an open workbook object, and options go out in a fixed order: base options,
 * then common Office options, then PrintingView and OptimizePages. The object overload stores the
 * resulting engine handle in Handle, which PDFCreatorCreatePreProcessExcelDocument passes on
 * together with Identification.
 */
using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.PdfCreator.Excel
{
    public class LanviTiaExcelCreator : OfficeCreatorBase, IExcelSettings
    {
        public LanviTiaExcelCreator(string logFilePath = null) : base(logFilePath)
        {
        }

        public NativeVariantBoolean OptimizePages { get; set; }

        public SheetsLayout PrintingView { get; set; }

        public override void ProvideOptionsToEngine()
        {
            base.ProvideOptionsToEngine();

            // Common office options follow the base options.
            ProvideCommonOfficeOptions();
            ProvideExcelOptions();
        }

        public void ProvideExcelOptions()
        {
            // PrintingView and OptimizePages are sent as they are, with no check for an unset
            // value; each call pairs one ExcelOptions key with its property.
            ProvideOptionToEngine(ExcelOptions.PrintingView, PrintingView);
            ProvideOptionToEngine(ExcelOptions.OptimizePages, OptimizePages);
        }

        /// <summary>
        /// Writes the pre-process XML of the workbook this creator was made for.
        /// </summary>
        public EngineState PDFCreatorCreatePreProcessExcelDocument(string xmlFileName)
        {
            return CreatorAccessors.PDFCreatorCreatePreProcessExcelDocument(Identification, Handle, xmlFileName);
        }

        protected override EngineState CreateEngine(string fileName, ref CreatorHandle handle)
        {
            return CreatorAccessors.CreateExcel(Identification, fileName, ref handle);
        }

        protected override EngineState RaiseKissEventCreationSuccess()
        {
            return CreatorAccessors.RaiseKissEventByName(Identification, "ProExcelAddinPDFCreated", KissmetricParam);
        }

        /// <summary>
        /// Creates the engine for an open workbook and keeps its handle.
        /// </summary>
        public override EngineState CreateEngine(object excelDocument)
        {
            // Handle is a property and cannot be passed by ref, so it is copied to a local, handed
            // to CreateExcelFromObject and written back whatever state comes back.
            var handle = Handle;
            var state = CreatorAccessors.CreateExcelFromObject(Identification, excelDocument, ref handle);
            Handle = handle;
            return state;
        }
    }
}
