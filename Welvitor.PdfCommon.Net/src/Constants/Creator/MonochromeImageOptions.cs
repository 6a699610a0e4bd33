/*
 * Key strings for monochrome image handling: downsampling, keeping the original resolution, and
 * the encoder; unlike the color and gray classes, there is no quality key.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class MonochromeImageOptions
    {
        public static readonly NativeConstant<string> DownsampleDpiMonochrome = new NativeConstant<string>("PDFC_OPTIONS_MONODOWNSAMPLE");
        public static readonly NativeConstant<string> KeepOriginalDpiMonochrome = new NativeConstant<string>("PDFC_OPTIONS_MONOUSEORIGINALDPI");
        public static readonly NativeConstant<string> MonochromeCompression = new NativeConstant<string>("PDFC_OPTIONS_MONOENCODER");
    };
}
