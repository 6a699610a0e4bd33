/*
 * Key strings for color image handling: the encoder, JPEG quality, conversion to gray,
 * downsampling, and keeping the original resolution, each one a PDFC_OPTIONS_COLOR key.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class ColorImageOptions
    {
        public static readonly NativeConstant<string> ColorCompression = new NativeConstant<string>("PDFC_OPTIONS_COLORENCODER");
        public static readonly NativeConstant<string> ColorJpgQuality = new NativeConstant<string>("PDFC_OPTIONS_COLORQUALITY");
        public static readonly NativeConstant<string> ColorToGrayscale = new NativeConstant<string>("PDFC_OPTIONS_COLORTOGRAY");
        /// <summary>
        /// DownsampleDpiColor maps to COLORDOWNSAMPLE, and the gray and monochrome classes follow
        /// the same naming pattern.
        /// </summary>
        public static readonly NativeConstant<string> DownsampleDpiColor = new NativeConstant<string>("PDFC_OPTIONS_COLORDOWNSAMPLE");
        public static readonly NativeConstant<string> KeepOriginalDpiColor = new NativeConstant<string>("PDFC_OPTIONS_COLORUSEORIGINALDPI");
    };
}
