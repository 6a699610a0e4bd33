using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.OfficeAddin.Net.OfficeDocumentProperties
{
  /// <summary>
  /// Puts the title, subject and author of an open workbook (Excel 2007 and later) on the creator.
  /// </summary>
  public class ExcelPropertiesExtractor : PropertiesExtractor
  {
    public ExcelPropertiesExtractor(object sourceDocument) : base(sourceDocument)
    {
    }

    public override void ApplyToPDFCreator(OfficeCreatorBase pdfCreator, AddinManager.AddinManagerBase addinManager)
    {
      ApplyFromOpenDocument("ApplyExcelDocumentSpecificSettings", pdfCreator, addinManager,
        () => new NetOffice.ExcelApi.Workbook(null, sourceDocument).BuiltInDocumentProperties);
    }
  }
}
