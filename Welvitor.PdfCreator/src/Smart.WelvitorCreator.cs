using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.PdfCreator.Smart
{
    /// <summary>
    /// Creator that lets the engine pick the print provider from the file.
    /// </summary>
    public class LanviTiaSmartCreator : OfficeCreatorBase
    {
        public LanviTiaSmartCreator(string logFilePath = null) : base(logFilePath)
        {
        }

        protected override EngineState CreateEngine(string fileName, ref CreatorHandle handle)
        {
            return CreatorAccessors.CreateSmart(Identification, fileName, ref handle);
        }

        protected override EngineState RaiseKissEventCreationSuccess()
        {
            return EngineState.Success;
        }

        /// <summary>
        /// The object overload is not supported: it clears Handle and reports BadData.
        /// </summary>
        public override EngineState CreateEngine(object document)
        {
            Handle = null;
            return EngineState.BadData;
        }
    }
}
