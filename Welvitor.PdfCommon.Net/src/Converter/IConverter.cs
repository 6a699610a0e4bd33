namespace Welvitor.PdfCommon.Net.Converter
{
    /// <summary>
    /// Marks the settings that a converter module takes.
    /// </summary>
    public interface IConverter
    {
    }
}
