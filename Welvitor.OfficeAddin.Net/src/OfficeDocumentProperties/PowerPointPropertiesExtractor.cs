using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.OfficeAddin.Net.OfficeDocumentProperties
{
  /// <summary>
  /// Puts the title, subject and author of an open presentation (PowerPoint 2007 and later) on the creator.
  /// </summary>
  public class PowerPointPropertiesExtractor : PropertiesExtractor
  {
    public PowerPointPropertiesExtractor(object sourceDocument) : base(sourceDocument)
    {
    }

    public override void ApplyToPDFCreator(OfficeCreatorBase pdfCreator, AddinManager.AddinManagerBase addinManager)
    {
      ApplyFromOpenDocument("ApplyPowerPointDocumentSpecificSettings", pdfCreator, addinManager,
        () => new NetOffice.PowerPointApi.Presentation(null, sourceDocument).BuiltInDocumentProperties);
    }
  }
}
