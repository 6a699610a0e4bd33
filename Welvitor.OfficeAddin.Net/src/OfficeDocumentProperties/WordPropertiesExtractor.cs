/*
 * Copies Title, Subject and Author from a Word document's built-in properties onto a PDF creator,
 * each only when its value is non-empty. The document is either a live object passed in, which is
 * wrapped without opening anything, or a path opened in a hidden Word instance with alerts off
 * that this extractor starts itself. Only in the second case are the document and that instance
 * closed afterwards. Nothing is read when the host reports a version below Office 2007, and errors
 * are shown in a message box and traced rather than rethrown.
 */
using System;
using System.Windows.Forms;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using ExtensionMethods;
using Welvitor.OfficeAddin.Net.UI.Properties;
using NetOffice.WordApi;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.OfficeAddin.Net.OfficeDocumentProperties
{
  public class WordPropertiesExtractor : PropertiesExtractor
  {
    public WordPropertiesExtractor(string sourceFullName)
      : base(sourceFullName)
    {
    }

    public WordPropertiesExtractor(object sourceDocument) : base(sourceDocument)
    {
    }

    public override void ApplyToPDFCreator(OfficeCreatorBase pdfCreator,
      AddinManager.AddinManagerBase addinManager)
    {
      using (var st = new StackTracer("ApplyWordDocumentSpecificSettings", pdfCreator, addinManager))
      {
        NetOffice.WordApi.Application msWordApplication = null; //to keep track if this extractor had opened the file or not
        Document document = null;
        try
        {
          if (addinManager.ConnectBase.ApplicationVersion >= Wrappers.OfficeVersion.Office2007)
          {
            if (sourceDocument != null)
            {
              document = new Document(null, sourceDocument);
            }
            else
            {
              // A separate instance that is hidden and has alerts off opens the file without
              // showing a window or prompts to the user.
              msWordApplication = new NetOffice.WordApi.Application();
              msWordApplication.DisplayAlerts = NetOffice.WordApi.Enums.WdAlertLevel.wdAlertsNone;
              msWordApplication.Visible = false;

              document = msWordApplication.Documents.OpenNoRepairDialog(sourceFullName);
            }
            // Every property is tested against each name below, and the casts expect string
            // values; a non-string value throws and is handled by the catch.
            foreach (NetOffice.OfficeApi.DocumentProperty item in (NetOffice.OfficeApi.DocumentProperties)document.BuiltInDocumentProperties)
            {
              if (item.Name == "Title" && (!string.IsNullOrEmpty((string)item.Value)))
              {
                pdfCreator.DocumentTitle = (string)item.Value;
              }
              if (item.Name == "Subject" && (!string.IsNullOrEmpty((string)item.Value)))
              {
                pdfCreator.DocumentSubject = (string)item.Value;
              }
              if (item.Name == "Author" && (!string.IsNullOrEmpty((string)item.Value)))
              {
                pdfCreator.DocumentAuthor = (string)item.Value;
              }
              if (item.Name == "Hyperlink base" && !string.IsNullOrEmpty((string)item.Value))
              {
                // The creator has no setting for the hyperlink base, so the value is only traced.
                Tracer.Instance.TraceWL3("Hyperlink base (no creator option): {0}", (string)item.Value);
              }
            }
          }
        }
        catch (Exception exc)
        {
          string message = $"{Strings.Msg_Error_ErrorOccured}{Environment.NewLine}{Environment.NewLine}{exc.Message}";
          MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
        }
        finally
        {
          //only close the document if this object opened it
          if (sourceDocument == null)
          {
            document.CloseDoc();
            msWordApplication.CloseApp();
          }
          else
          {
            // Dropping this local reference leaves the caller's document open and in the caller's
            // hands.
            document = null;
          }
        }
      }
    }
  }
}
