/*
 * Creates PDFs from PowerPoint presentations, built like the Excel creator: the engine comes from
 * a file name or an open presentation, and options go out base first, then common Office, then
 * SlidesLayout and FrameSlides.
 */
using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.PdfCreator.PowerPoint
{
    public class LanviTiaPowerPointCreator : OfficeCreatorBase, IPowerPointSettings
    {
        public LanviTiaPowerPointCreator(string logFilePath = null) : base(logFilePath)
        {
        }

        public NativeVariantBoolean FrameSlides { get; set; }

        public SlidesLayout SlidesLayout { get; set; }

        public override void ProvideOptionsToEngine()
        {
            base.ProvideOptionsToEngine();

            // Common office options follow the base options.
            ProvideCommonOfficeOptions();
            ProvidePowerPointOptions();
        }

        public void ProvidePowerPointOptions()
        {
            // The SlidesLayout property is sent under the key PowerPointOptions.DocumentLayout.
            ProvideOptionToEngine(PowerPointOptions.DocumentLayout, SlidesLayout);
            ProvideOptionToEngine(PowerPointOptions.FrameSlides, FrameSlides);
        }

        protected override EngineState CreateEngine(string fileName, ref CreatorHandle handle)
        {
            return CreatorAccessors.CreatePowerPoint(Identification, fileName, ref handle);
        }

        protected override EngineState RaiseKissEventCreationSuccess()
        {
            // On success, reports the event "ProPowerPointAddinPDFCreated" with KissmetricParam
            // and returns the EngineState unchanged.
            return CreatorAccessors.RaiseKissEventByName(Identification, "ProPowerPointAddinPDFCreated", KissmetricParam);
        }

        /// <summary>
        /// Creates the engine for an open presentation and keeps its handle.
        /// </summary>
        public override EngineState CreateEngine(object powerPointDocument)
        {
            // Handle goes through a local because a property cannot be a ref argument; the handle
            // written back by CreatePowerPointFromObject replaces Handle even when the returned
            // state is not success.
            var handle = Handle;
            var state = CreatorAccessors.CreatePowerPointFromObject(Identification, powerPointDocument, ref handle);
            Handle = handle;
            return state;
        }
    }
}
