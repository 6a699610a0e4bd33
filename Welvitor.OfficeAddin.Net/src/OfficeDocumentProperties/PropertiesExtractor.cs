using System;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.OfficeAddin.Net.OfficeDocumentProperties
{
  /// <summary>
  /// Reads the built-in properties (title, subject, author) of a document, given by its file or as the open
  /// document object, and puts them on the creator. The managers apply it last, after the creation settings.
  /// </summary>
  public abstract class PropertiesExtractor
  {
    protected object sourceDocument;
    protected string sourceFullName;

    protected PropertiesExtractor(string sourceFullName)
    {
      this.sourceFullName = sourceFullName;
    }

    protected PropertiesExtractor(object sourceDocument)
    {
      this.sourceDocument = sourceDocument;
    }

    public abstract void ApplyToPDFCreator(OfficeCreatorBase pdfCreator, AddinManager.AddinManagerBase addinManager);

    /// <summary>
    /// For an open document of Office 2007 or later: reads its BuiltInDocumentProperties through the host's wrapper
    /// and applies them. Failures are traced only.
    /// </summary>
    protected void ApplyFromOpenDocument(string traceName, OfficeCreatorBase pdfCreator, AddinManager.AddinManagerBase addinManager, Func<object> readBuiltInDocumentProperties)
    {
      using (new StackTracer(traceName, pdfCreator, addinManager))
      {
        try
        {
          if (addinManager.ConnectBase.ApplicationVersion >= Wrappers.OfficeVersion.Office2007)
          {
            ApplyBuiltInProperties(readBuiltInDocumentProperties(), pdfCreator);
          }
        }
        catch (Exception exc)
        {
          Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
        }
      }
    }

    /// <summary>
    /// Copies the non-empty Title, Subject and Author of a document's BuiltInDocumentProperties to the creator.
    /// </summary>
    private static void ApplyBuiltInProperties(object builtInDocumentProperties, OfficeCreatorBase pdfCreator)
    {
      foreach (NetOffice.OfficeApi.DocumentProperty item in (NetOffice.OfficeApi.DocumentProperties)builtInDocumentProperties)
      {
        var value = item.Value as string;
        if (string.IsNullOrEmpty(value))
          continue;
        if (item.Name == "Title")
          pdfCreator.DocumentTitle = value;
        else if (item.Name == "Subject")
          pdfCreator.DocumentSubject = value;
        else if (item.Name == "Author")
          pdfCreator.DocumentAuthor = value;
      }
    }
  }
}
