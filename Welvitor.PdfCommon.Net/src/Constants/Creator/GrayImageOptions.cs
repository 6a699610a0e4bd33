/*
 * Key strings for grayscale image handling that mirror ColorImageOptions with GRAY keys.
 */
namespace Welvitor.PdfCommon.Net.Constants.Creator
{
    public static class GrayImageOptions
    {
        public static readonly NativeConstant<string> DownsampleDpiGrayscale = new NativeConstant<string>("PDFC_OPTIONS_GRAYDOWNSAMPLE");
        public static readonly NativeConstant<string> GrayscaleCompression = new NativeConstant<string>("PDFC_OPTIONS_GRAYENCODER");
        public static readonly NativeConstant<string> GrayscaleJpgQuality = new NativeConstant<string>("PDFC_OPTIONS_GRAYQUALITY");
        /// <summary>
        /// GrayscaleToMonochrome is the counterpart of ColorImageOptions.ColorToGrayscale, one step
        /// further down in color depth.
        /// </summary>
        public static readonly NativeConstant<string> GrayscaleToMonochrome = new NativeConstant<string>("PDFC_OPTIONS_GRAYTOMONO");
        public static readonly NativeConstant<string> KeepOriginalDpiGrayscale = new NativeConstant<string>("PDFC_OPTIONS_GRAYUSEORIGINALDPI");
    };
}
