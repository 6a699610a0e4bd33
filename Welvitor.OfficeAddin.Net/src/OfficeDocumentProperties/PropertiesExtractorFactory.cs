/*
 * Picks a properties extractor for a document, either from the lower-cased extension of a path
 * (.doc, .docx and .rtf give a Word extractor) or from the COM type name of a live document object
 * (Word document, Excel workbook or PowerPoint presentation). Any other input yields null, so
 * callers must check for it.
 */
using System;
using System.IO;
using Welvitor.OfficeAddin.Net.Wrappers.ComUtils;

namespace Welvitor.OfficeAddin.Net.OfficeDocumentProperties
{
  public class PropertiesExtractorFactory
  {
    public static PropertiesExtractor MakePropertiesExtractor(string sourceFullName)
    {
      // Lower-casing first makes the match case-insensitive, so "Report.DOCX" yields ".docx".
      string fileExtension = Path.GetExtension(sourceFullName.ToLower());
      if (".doc".Equals(fileExtension) || ".docx".Equals(fileExtension) || ".rtf".Equals(fileExtension))
      {
        return new WordPropertiesExtractor(sourceFullName);
      }
      return null;
    }

    public static PropertiesExtractor MakePropertiesExtractor(object sourceDocument)
    {
      var comObjectTypeName = ComHelper.GetTypeName(sourceDocument);

      if (comObjectTypeName.Equals("_Document"))
      {
        return new WordPropertiesExtractor(sourceDocument);
      }

      if (comObjectTypeName.Equals("_Workbook"))
      {
        return new ExcelPropertiesExtractor(sourceDocument);
      }

      if (comObjectTypeName.Equals("_Presentation"))
      {
        return new PowerPointPropertiesExtractor(sourceDocument);
      }

      return null;
    }
  }
}
