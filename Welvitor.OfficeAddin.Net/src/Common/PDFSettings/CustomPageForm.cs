/*
 * A paper size that a document uses and the printer does not know: registered as a form on the creator's printer
 * for one run (CustomPrintForm). Sizes are in millimetres.
 */
namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// A named custom paper size in millimetres.
    /// </summary>
    public class CustomPageForm
    {
        /// <summary>
        /// A paper form of that size and name.
        /// </summary>
        /// <param name="widthMm">width in millimetres</param>
        /// <param name="heightMm">height in millimetres</param>
        /// <param name="name">form name (at most 32 characters)</param>
        public CustomPageForm(float widthMm, float heightMm, string name)
        {
            Width = widthMm;
            Height = heightMm;
            Name = name;
        }

        /// <summary>Form name.</summary>
        public string Name { get; private set; }
        /// <summary>Width in millimetres.</summary>
        public float Width { get; private set; }
        /// <summary>Height in millimetres.</summary>
        public float Height { get; private set; }
    }
}
