/*
 * Names the converter module with the fixed string "Converter" for the log calls.
 */
using System;

namespace Welvitor.PdfCommon.Net.Api.Converter
{
    public sealed class ConverterIdentification : ModuleIdentification
    {
        public ConverterIdentification()
            : base("Converter")
        {
        }
    }
}
