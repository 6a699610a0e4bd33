/*
 * Images of the user interface: bitmaps embedded in the assembly, read by the same naming rule as
 * Utilities.ReadString, and their conversion to the OLE picture objects that ribbon callbacks and classic command
 * bar buttons take. Where the runtime offers no OLE picture conversion (Mono), a managed picture object holding the
 * image stands in for it; it implements both stdole picture interfaces.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.UI.Properties;

namespace Welvitor.OfficeAddin.Net.Utils
{
    /// <summary>
    /// Reads and converts images.
    /// </summary>
    public static class ImageUtilities
    {
        #region Public methods
        /// <summary>
        /// Reads an embedded bitmap. The manifest name is the add-in assembly's name (without ".11") plus the path,
        /// e.g. ".UIResources.Ribbon.create_pdf_from_email.png"; the match is case-sensitive.
        /// </summary>
        /// <param name="resourcePath">resource path without the assembly name</param>
        /// <exception cref="IOException">the resource does not exist</exception>
        public static Bitmap ReadBitmap(string resourcePath)
        {
            string resourceName = typeof(ConnectBase).Assembly.GetName().Name.Replace(".11", "") + resourcePath;
            using (Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (input == null)
                    throw new IOException(Strings.Msg_Error_ErrorAccessingResourceStream + " (" + resourceName + ")");

                // GDI+ reads a bitmap's stream lazily: the bitmap gets its own copy, which lives as long as it does.
                var copy = new MemoryStream();
                input.CopyTo(copy);
                copy.Position = 0;
                return new Bitmap(copy);
            }
        }

        /// <summary>
        /// Converts an image to an OLE picture; the result is also a <see cref="stdole.Picture"/>.
        /// </summary>
        public static stdole.IPictureDisp ImageToPictureDisp(Image image)
        {
            try
            {
                return OlePictureConverter.ToPicture(image);
            }
            catch (NotImplementedException)
            {
                // Mono: "COM/ActiveX support is not implemented"
                return new ManagedPicture(image);
            }
        }
        #endregion

        #region Nested types
        /// <summary>
        /// Gives access to AxHost's OLE picture conversion.
        /// </summary>
        private sealed class OlePictureConverter : AxHost
        {
            private OlePictureConverter()
                : base(string.Empty)
            {
            }

            public static stdole.IPictureDisp ToPicture(Image image)
            {
                return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
            }
        }

        /// <summary>
        /// A managed OLE picture holding an image: a bitmap picture (type 1) whose size is given in HIMETRIC
        /// (hundredths of a millimetre) from the image's pixel size and resolution.
        /// </summary>
        public sealed class ManagedPicture : stdole.IPictureDisp, stdole.Picture
        {
            /// <summary>PICTYPE_BITMAP</summary>
            private const short PictureTypeBitmap = 1;

            /// <summary>
            /// A picture of that image.
            /// </summary>
            public ManagedPicture(Image image)
            {
                Image = image;
            }

            /// <summary>The image.</summary>
            public Image Image { get; private set; }

            /// <summary>No GDI handle: 0.</summary>
            public int Handle
            {
                get { return 0; }
            }

            /// <summary>Palette handle, as set.</summary>
            public int hPal { get; set; }

            /// <summary>Bitmap picture.</summary>
            public short Type
            {
                get { return PictureTypeBitmap; }
            }

            /// <summary>Width in HIMETRIC.</summary>
            public int Width
            {
                get { return Image == null ? 0 : (int)Math.Round(Image.Width * 2540.0 / Image.HorizontalResolution); }
            }

            /// <summary>Height in HIMETRIC.</summary>
            public int Height
            {
                get { return Image == null ? 0 : (int)Math.Round(Image.Height * 2540.0 / Image.VerticalResolution); }
            }

            /// <summary>
            /// Draws the image into the rectangle (x, y, cx, cy) of the device context.
            /// </summary>
            public void Render(int hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc, IntPtr prcWBounds)
            {
                try
                {
                    using (Graphics graphics = Graphics.FromHdc(new IntPtr(hdc)))
                    {
                        graphics.DrawImage(Image, new Rectangle(x, y, cx, cy));
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
            }
        }
        #endregion
    }
}
